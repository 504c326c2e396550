using UnityEngine;

/// <summary>
/// Holds the interface controller for whoever needs it.
/// </summary>
[CreateAssetMenu]
public class InterfaceControllerSO : ScriptableObject
{
    public InterfaceController interfaceController;
}
