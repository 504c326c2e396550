/*
 * Wraps an Animator found on this object or its children, firing the collect and hit triggers when
 * the flags allow and setting a random integer parameter.
 */
using UnityEngine;

public class NatureAnimationController : MonoBehaviour
{
    public Animator animator;
    public float timeToHide;
    /// <summary>
    /// Parameter names are hashed once per instance instead of on each call.
    /// </summary>
    private int randomFactorInteger = Animator.StringToHash("randomFactor"); 
    private int natureCollectTrtigger = Animator.StringToHash("isCollect"); 
    private int natureHitTriger = Animator.StringToHash("hitResource"); 
    
    public bool canToFall = true;
    public bool canToHit = true;

    private void Awake()
    {
        animator = GetComponentInChildren<Animator>();
    }

    public void NatureCollect()
    {
        if(canToFall)
            animator.SetTrigger(natureCollectTrtigger);
    }
    
    public void HitResource()
    {
        if(canToHit)
            animator.SetTrigger(natureHitTriger);
    }

    public void GetRandom()
    {
        // The integer overload excludes its upper bound, so the value is 1 to 9.
        animator.SetInteger(randomFactorInteger, Random.Range(1, 10));
    }
}
