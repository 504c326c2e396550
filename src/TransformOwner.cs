/*
 * Shares this object's transform through a common asset for the object's lifetime and clears it on
 * destroy.
 */
using UnityEngine;


public class TransformOwner : MonoBehaviour
{
    public TransformSO sharedTransform;

    private void Awake()
    {
        sharedTransform.transform = transform;
    }

    private void OnDestroy()
    {
        sharedTransform.transform = null;
    }
}
