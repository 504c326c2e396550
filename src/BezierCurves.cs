using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A route on the map between two islands, on the path object named "from _-_ to". The route is a
/// Bezier curve through the control points' world positions, sampled at evenly spaced steps, so
/// GlobalMap can index it by the trip's percent (0 to 100).
/// </summary>
public class BezierCurves : MonoBehaviour
{
    public List<Transform> controlPoints;
    // Steps along the curve; the path holds one point more. At least 100 steps, since the trip's
    // percent indexes the path up to 100.
    public int segments = 100;

    /// <summary>
    /// Sampled from the control points' current positions, so it follows the map when it scrolls
    /// or zooms.
    /// </summary>
    public List<Vector3> bezierPath
    {
        get
        {
            int steps = Mathf.Max(segments, 100);
            List<Vector3> path = new List<Vector3>(steps + 1);
            for (int i = 0; i <= steps; i++)
            {
                path.Add(GetPoint((float)i / steps));
            }
            return path;
        }
    }

    /// <summary>
    /// De Casteljau: the curve of any number of control points at t from 0 to 1.
    /// </summary>
    private Vector3 GetPoint(float t)
    {
        if (controlPoints == null || controlPoints.Count == 0)
        {
            return transform.position;
        }
        Vector3[] points = new Vector3[controlPoints.Count];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = controlPoints[i].position;
        }
        for (int level = points.Length - 1; level > 0; level--)
        {
            for (int i = 0; i < level; i++)
            {
                points[i] = Vector3.Lerp(points[i], points[i + 1], t);
            }
        }
        return points[0];
    }
}
