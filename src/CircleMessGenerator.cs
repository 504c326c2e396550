using UnityEngine;

/// <summary>
/// Builds the circle mesh of a highlight under a target; the circle is drawn by the engine, so the
/// component holds nothing the game reads.
/// </summary>
public class CircleMessGenerator : MonoBehaviour
{
}
