/*
 * Enemy that chases a shared player position while inside a detection radius and halts outside it.
 * Within attack distance it stops and clears a ready flag; a one-second coroutine then restores
 * the flag, so the mob cycles between halting and waiting while the player stays close.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public class BasicMob : MonoBehaviour
{
    public Vector3SO playerPosition;
    public LayerMask targetMask;
    public float playerDetectRadius;
    private NavMeshAgent navMeshAgent;

    private Coroutine attackCoroutine;

    public PlayerStatsSO playerStatsSO;

    private float attackDistance = 1f;
    private float attackReady = 1f;

    void Start()
    {
        // RequireComponent makes sure the agent exists for this lookup.
        navMeshAgent = GetComponent<NavMeshAgent>();
    }

    private void LateUpdate()
    {
        // The target is the shared Vector3SO value, read again every LateUpdate.
        if(Vector3.Distance(transform.position, playerPosition.value) < playerDetectRadius)
        {
            if(Vector3.Distance(transform.position, playerPosition.value) > attackDistance)
            {
                navMeshAgent.isStopped = false;
                navMeshAgent.destination = playerPosition.value;
            }
            else
            {
                // attackReady works as a ready flag: 1 stops the agent and clears it, 0 waits for
                // AttackPause to restore it after one second.
                if(attackReady > 0)
                {
                    navMeshAgent.isStopped = true;
                    attackReady = 0f;
                }
                else
                {
                    // The null check keeps a single pause running; AttackPause nulls the handle
                    // when it ends.
                    if(attackCoroutine == null) attackCoroutine = StartCoroutine(AttackPause());
                }
            }
        }
        else
        {
            navMeshAgent.isStopped = true;
        }
    }

    IEnumerator AttackPause()
    {
        yield return new WaitForSeconds(1);
        attackCoroutine = null;
        attackReady = 1f;
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Contains rather than equality, so any tag including "Player" matches.
        if(collision.gameObject.tag.Contains("Player"))
        {
            Debug.Log("Collised with player");

            if(collision.transform.GetComponent<PlayerManager>() is PlayerManager playerManager)
            {
            }
        }
    }
}
