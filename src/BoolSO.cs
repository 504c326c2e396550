using UnityEngine;

/// <summary>
/// Holds a shared flag for whoever needs it.
/// </summary>
[CreateAssetMenu]
public class BoolSO : ScriptableObject
{
    public bool value;
}
