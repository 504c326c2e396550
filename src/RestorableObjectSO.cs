using UnityEngine;

/// <summary>
/// Holds the restorable object that is open for whoever needs it.
/// </summary>
[CreateAssetMenu]
public class RestorableObjectSO : ScriptableObject
{
    public RestorableObject restorableObject;
}
