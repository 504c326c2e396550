/*
 * A ScriptableObject asset that holds one Transform reference objects can share.
 */
using UnityEngine;

[CreateAssetMenu]
public class TransformSO : ScriptableObject {
    public Transform transform;
}
