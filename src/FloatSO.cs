using UnityEngine;

/// <summary>
/// Holds a shared number for whoever needs it.
/// </summary>
[CreateAssetMenu]
public class FloatSO : ScriptableObject
{
    public float value;
}
