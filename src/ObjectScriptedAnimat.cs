/*
 * Each frame writes multiplier times the curve value at Time.time * frequency into the rotation's
 * x and z components, keeping its y and w.
 */
using UnityEngine;

public class ObjectScriptedAnimat : MonoBehaviour
{

    public AnimationCurve curve;
    public float multiplier = 1;
    public float frequency = 1;

    void Update()
    {
        transform.rotation = new Quaternion(multiplier * curve.Evaluate(Time.time * frequency), transform.rotation.y, multiplier * curve.Evaluate(Time.time * frequency), transform.rotation.w);
    }
}
