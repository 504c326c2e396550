using UnityEngine;

/// <summary>
/// Holds the plot controller for whoever needs it.
/// </summary>
[CreateAssetMenu]
public class PlotQuestsSO : ScriptableObject
{
    public PlotController plotController;
}
