/*
 * Turns detector events into static tutorial alarm events. On enable it initializes the shared
 * counters asset and writes the tutorial limits into it. It also subscribes to the
 * ResourceDetector and EnemyDetector on the same object and to the PlayerAnimationsEvents static
 * events. OnDisable removes each of these subscriptions and closes the counters. A detection
 * raises an activate alarm while the saved count is at most its limit. A "no target" event from
 * either a detector or the animations raises the matching deactivate alarm.
 */
using System;
using UnityEngine;

public class MiniTutorial : MonoBehaviour
{
    public PlayerActionsCounters actionsCounters;

    private ResourceDetector resourceDetector;
    private EnemyDetector enemyDetector;

    /// <summary>
    /// Limits are inclusive. With enemiesNumber 3 the enemy alarm still fires at kill counts 0
    /// through 3 and stops at 4.
    /// </summary>
    public int enemiesNumber = 3;
    public int collectNumber = 5;

    /// <summary>
    /// Static, so UI can listen without a reference to this instance.
    /// </summary>
    public static event EventHandler activateResourceAlarm;
    public static event EventHandler deactivateResourceAlarm;

    public static event EventHandler activateEnemyAlarm;
    public static event EventHandler deactivateEnemyAlarm;

    private void OnEnable()
    {
        // Init runs before the subscriptions below. It loads saved counts, and its own animation
        // handlers are added first, so they increment a count before this component's handlers
        // run.
        actionsCounters.Init();
        resourceDetector = GetComponent<ResourceDetector>();
        resourceDetector.resourceDetectEvent += ResourceDetector_resourceDetectEvent;
        resourceDetector.noResourceEvent += ResourceDetector_noResourceEvent;
        // The same handler is attached to two sources, so either a detector scan or an animation
        // event can deactivate the alarm.
        PlayerAnimationsEvents.noResourceEvent += ResourceDetector_noResourceEvent;

        enemyDetector = GetComponent<EnemyDetector>();
        enemyDetector.enemyDetectEvent += EnemyDetector_enemyDetectEvent;
        enemyDetector.noEnemyEvent += EnemyDetector_noEnemyEvent;
        PlayerAnimationsEvents.noEnemyEvent += EnemyDetector_noEnemyEvent;

        actionsCounters.playerMaxTutorialEnemies = enemiesNumber;
        actionsCounters.playerMaxTutorialResources = collectNumber;
    }

    private void OnDisable()
    {
        // Each subscription made in OnEnable is removed here, so re-enabling does not stack
        // handlers.
        actionsCounters.Close();
        resourceDetector.resourceDetectEvent -= ResourceDetector_resourceDetectEvent;
        resourceDetector.noResourceEvent -= ResourceDetector_noResourceEvent;
        PlayerAnimationsEvents.noResourceEvent -= ResourceDetector_noResourceEvent;

        enemyDetector.enemyDetectEvent -= EnemyDetector_enemyDetectEvent;
        enemyDetector.noEnemyEvent -= EnemyDetector_noEnemyEvent;
        PlayerAnimationsEvents.noEnemyEvent -= EnemyDetector_noEnemyEvent;
    }

    private void EnemyDetector_noEnemyEvent(object sender, EventArgs e)
    {
        deactivateEnemyAlarm?.Invoke(this, new EventArgs());
    }

    private void EnemyDetector_enemyDetectEvent(object sender, EventArgs e)
    {
        // Compares against the count loaded from PlayerPrefs and incremented by animation events,
        // so progress carries across sessions.
        if(actionsCounters.enemyKill <= enemiesNumber) 
        {
            activateEnemyAlarm?.Invoke(this, new EventArgs());
        }
        
    }

    private void ResourceDetector_noResourceEvent(object sender, EventArgs e)
    {
        deactivateResourceAlarm?.Invoke(this, new EventArgs());
    }

    private void ResourceDetector_resourceDetectEvent(object sender, EventArgs e)
    {
        if(actionsCounters.resourceCollected <= collectNumber) 
        {
            activateResourceAlarm?.Invoke(this, new EventArgs());
        }       
    }   
}
