using UnityEngine;

/// <summary>
/// Holds the craft queue controller for whoever needs it.
/// </summary>
[CreateAssetMenu]
public class CraftQueueControllerSO : ScriptableObject
{
    public CraftQueueController queueController;
}
