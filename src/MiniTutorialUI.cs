/*
 * Pulses two UI buttons to draw the player's attention while the tutorial raises an alarm for
 * each. Static events on MiniTutorial are subscribed in OnEnable and removed in OnDisable. Each
 * activate event starts a looping coroutine for its button, and each deactivate event stops it and
 * returns the button to unit scale. The two alarms are independent: each has its own on-flag,
 * coroutine handle and elapsed-time field, which the coroutine advances and resets and the
 * deactivate handler zeroes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniTutorialUI : MonoBehaviour
{
    public PlayerActionsCounters actionsCounters;

    private Coroutine alarmResourceCoroutine;

    private Coroutine alarmEnemyCoroutine;

    public Transform resourceButton;

    /// <summary>
    /// Seconds into the current shrink or grow phase of the resource pulse; the deactivate handler
    /// zeroes it so a later pulse starts its first phase from the beginning.
    /// </summary>
    private float resourceTimer;
    
    public Transform enemyButton;

    private float enemyTimer;

    /// <summary>
    /// Duration in seconds of each of the three steps of a pulse (shrink, grow, pause), so one full
    /// pulse lasts about three times this value, 1.5 s at the default 0.5.
    /// </summary>
    public float frequency = 0.5f;

    /// <summary>
    /// Built once per enable from scaleMultiplierMin, so a change to that multiplier takes effect
    /// only after the component is re-enabled.
    /// </summary>
    private Vector3 targetScale;

    public float scaleMultiplierMin = 0.5f;

    private bool isResourceAlarmOn = false;
    private bool isEnemyAlarmOn = false;

    private void OnEnable()
    {
        targetScale = new Vector3(scaleMultiplierMin, scaleMultiplierMin, scaleMultiplierMin);

        MiniTutorial.activateEnemyAlarm += MiniTutorial_activateEnemyAlarm;
        MiniTutorial.deactivateEnemyAlarm += MiniTutorial_deactivateEnemyAlarm;
        MiniTutorial.activateResourceAlarm += MiniTutorial_activateResourceAlarm;
        MiniTutorial.deactivateResourceAlarm += MiniTutorial_deactivateResourceAlarm;

    }

    private void OnDisable()
    {
        // Stops any pulse mid-way and puts both buttons back at rest, as their deactivate events
        // would, so an alarm that activates after the next enable pulses again.
        StopAllCoroutines();
        MiniTutorial_deactivateResourceAlarm(this, null);
        MiniTutorial_deactivateEnemyAlarm(this, null);

        MiniTutorial.activateEnemyAlarm -= MiniTutorial_activateEnemyAlarm;
        MiniTutorial.deactivateEnemyAlarm -= MiniTutorial_deactivateEnemyAlarm;
        MiniTutorial.activateResourceAlarm -= MiniTutorial_activateResourceAlarm;
        MiniTutorial.deactivateResourceAlarm -= MiniTutorial_deactivateResourceAlarm;
        
    }

    private void MiniTutorial_deactivateResourceAlarm(object sender, System.EventArgs e)
    {
        isResourceAlarmOn = false;

        if (alarmResourceCoroutine != null)
        {
            StopCoroutine(alarmResourceCoroutine);
            alarmResourceCoroutine = null;
        }
        
        resourceButton.localScale = Vector3.one;
        resourceTimer = 0;
    }

    private void MiniTutorial_activateResourceAlarm(object sender, System.EventArgs e)
    {
        // The flag makes repeated activate events harmless: a running pulse keeps its phase
        // instead of restarting and snapping back.
        if (isResourceAlarmOn == false)
        {
            isResourceAlarmOn = true;

            if (alarmResourceCoroutine != null)
            {
                StopCoroutine(alarmResourceCoroutine);
            }
            alarmResourceCoroutine = StartCoroutine(AlarmResourceCoroutine());
        }
    }

    private void MiniTutorial_deactivateEnemyAlarm(object sender, System.EventArgs e)
    {
        isEnemyAlarmOn = false;

        if(alarmEnemyCoroutine != null)
        {
            StopCoroutine(alarmEnemyCoroutine);
            alarmEnemyCoroutine = null;
        }

        enemyButton.localScale = Vector3.one;
        enemyTimer = 0;
    }

    private void MiniTutorial_activateEnemyAlarm(object sender, System.EventArgs e)
    {
        if (isEnemyAlarmOn == false)
        {
            isEnemyAlarmOn = true;

            if (alarmEnemyCoroutine != null)
            {
                StopCoroutine(alarmEnemyCoroutine);
            }
            alarmEnemyCoroutine = StartCoroutine(AlarmEnemyCoroutine());
        }
    }

    private IEnumerator AlarmResourceCoroutine()
    {
        while(true)
        {
            while(resourceTimer <= frequency)
            {
                // Interpolates from the button's current scale rather than a fixed start, so each
                // frame closes a fraction of the remaining gap; the first frame (timer 0) leaves
                // the scale unchanged and the motion eases out instead of running linearly.
                resourceButton.localScale = Vector3.Lerp(resourceButton.localScale, targetScale, resourceTimer / frequency);

                yield return null;

                resourceTimer += Time.deltaTime;
            }

            // Snaps to the exact end scale because the loop can exit before the lerp reaches it,
            // then resets the timer for the grow phase.
            resourceButton.localScale = targetScale;
            resourceTimer = 0;

            while(resourceTimer <= frequency)
            {
                resourceButton.localScale = Vector3.Lerp(resourceButton.localScale, Vector3.one, resourceTimer / frequency);

                yield return null;

                resourceTimer += Time.deltaTime;
            }

            resourceButton.localScale = Vector3.one;
            resourceTimer = 0;

            // Holds the button at full size for one more frequency interval before the next pulse
            // begins.
            yield return new WaitForSeconds(frequency);
        }
    }

    private IEnumerator AlarmEnemyCoroutine()
    {
        while(true)
        {
            // Same cycle as the resource pulse, except that the strict comparison ends each phase
            // once the timer reaches frequency instead of allowing one more frame at exactly that
            // value.
            while(enemyTimer < frequency)
            {
                enemyButton.localScale = Vector3.Lerp(enemyButton.localScale, targetScale, enemyTimer/frequency);

                yield return null;

                enemyTimer += Time.deltaTime;
            }

            enemyButton.localScale = targetScale;
            enemyTimer = 0;

            while(enemyTimer < frequency)
            {
                enemyButton.localScale = Vector3.Lerp(enemyButton.localScale, Vector3.one, enemyTimer/frequency);

                yield return null;

                enemyTimer += Time.deltaTime;
            }

            enemyButton.localScale = Vector3.one;
            enemyTimer = 0;

            yield return new WaitForSeconds(frequency);
        }
    }
}
