using UnityEngine;

/// <summary>
/// Holds the box (drop container) that is open for whoever needs it.
/// </summary>
[CreateAssetMenu]
public class BoxSO : ScriptableObject
{
    public DropContainer dropContainer;
}
