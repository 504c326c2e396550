using UnityEngine;

/// <summary>
/// Marks an object that a FloorSwithcer may switch off and on by its name.
/// </summary>
public class OffType : MonoBehaviour
{
}
