using UnityEngine;

/// <summary>
/// A notice on screen, by its transform.
/// </summary>
public class NotMessage
{
    public Transform transform;

    public NotMessage(Transform transform)
    {
        this.transform = transform;
    }
}
