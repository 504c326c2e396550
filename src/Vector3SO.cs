/*
 * A ScriptableObject asset that holds a single Vector3 value objects can share.
 */
using UnityEngine;

[CreateAssetMenu]
public class Vector3SO : ScriptableObject {
    public Vector3 value;
}
