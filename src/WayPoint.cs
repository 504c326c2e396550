/*
 * Draws a cube gizmo of the chosen color and size at this object's position in the Scene view, in
 * edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WayPoint : MonoBehaviour
{

    public Color color = Color.white;
    public float scale = 1f;

    private void OnDrawGizmos()
    {
        Gizmos.color = color;
        Gizmos.DrawCube(transform.position, Vector3.one * scale);
    }
}
