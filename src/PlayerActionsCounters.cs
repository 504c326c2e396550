/*
 * A ScriptableObject that holds action counters. Init zeroes the animation counters, loads the
 * kill and resource counts from PlayerPrefs under the key strings, and subscribes to the
 * PlayerAnimationsEvents static events. Each event increments one count, then saves both to
 * PlayerPrefs and to the PrefRecord storage. Close unsubscribes. Init and Close must be paired, or
 * a second Init adds another handler and each event counts twice.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Player/Create Actions Counters", fileName = "ActionsCounter")]
public class PlayerActionsCounters : ScriptableObject
{
    // var to count hit animations
    public int attackCounter;

    // var to count collect animations
    public int pickupCounter;

    // var to count killed enemies
    public int enemyKill;

    // pickup resources counter
    public int resourceCollected;


    public int playerMaxTutorialResources;
    public int playerMaxTutorialEnemies;

    public PlayerPrefsStorage prefsStorageSO;

    /// <summary>
    /// These strings are the storage keys, so changing one reads and writes a different saved
    /// value.
    /// </summary>
    public string enemyKillString = "enemyKillString";
    public string resourceCollectedString = "resourceCollectedString";

    public void Init()
    {
        attackCounter = 0;
        pickupCounter = 0;

        // Defaults to 0 when no value has been saved.
        enemyKill = PlayerPrefs.GetInt(enemyKillString, 0);
        resourceCollected = PlayerPrefs.GetInt(resourceCollectedString, 0);

        PlayerAnimationsEvents.noResourceEvent += PlayerAnimationsEvents_noResourceEvent;
        PlayerAnimationsEvents.noEnemyEvent += PlayerAnimationsEvents_noEnemyEvent;
    }

    private void PlayerAnimationsEvents_noEnemyEvent(object sender, EventArgs e)
    {
        enemyKill++;
        SaveState();
    }

    private void PlayerAnimationsEvents_noResourceEvent(object sender, EventArgs e)
    {
        resourceCollected++;
        SaveState();
    }

    /// <summary>
    /// Both counts are written on either event, so storage always holds the current pair.
    /// </summary>
    private void SaveState() 
    {
        PlayerPrefs.SetInt(enemyKillString, enemyKill);
        PlayerPrefs.SetInt(resourceCollectedString, resourceCollected);

        prefsStorageSO.AddRecord(new PrefRecord(PrefType.Int, enemyKillString, enemyKill));
        prefsStorageSO.AddRecord(new PrefRecord(PrefType.Int, resourceCollectedString, resourceCollected));
    }

    public void Close() 
    {
        PlayerAnimationsEvents.noResourceEvent -= PlayerAnimationsEvents_noResourceEvent;
        PlayerAnimationsEvents.noEnemyEvent -= PlayerAnimationsEvents_noEnemyEvent;
    }
}
