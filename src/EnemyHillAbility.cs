using UnityEngine;

/// <summary>
/// The healer's spell: range and power from its base stats. The spell clip's event
/// (EnemyAnimationEvents.MakeHillSpell) heals the living enemies on the mask within range, not the
/// healer itself.
/// </summary>
public class EnemyHillAbility : MonoBehaviour
{
    public float hillRange;
    public int hillPower;
    [Tooltip("Enemies Mask")]
    public LayerMask mask;

    private void Start()
    {
        EnemyStatesLoader statesLoader = GetComponentInParent<EnemyStatesLoader>();
        if (statesLoader != null && statesLoader.baseState != null)
        {
            hillRange = statesLoader.baseState.hillRange;
            hillPower = statesLoader.baseState.hillPower;
        }
    }

    public void HillOtherEnemies()
    {
        Collider[] overlapColliders = Physics.OverlapSphere(transform.position, hillRange, mask);
        for (int i = 0; i < overlapColliders.Length; i++)
        {
            MobHealth mobHealth = overlapColliders[i].GetComponentInParent<MobHealth>();
            if (mobHealth != null && mobHealth.gameObject != gameObject)
            {
                mobHealth.MobHill(hillPower);
            }
        }
    }
}
