/*
 * Respawns an enemy a set number of seconds after it disappears, keeping the death time across
 * scene loads through SaveLoadResource under a key built from scene, name and position. On enable
 * it compares the stored time with now and spawns at once when the delay has passed. A coroutine
 * then checks every one to five seconds for a vanished enemy, saves its death time and spawns a
 * new one when the timer runs out. Outside the home and event scenes, Awake deletes the saved time
 * unless travelNote is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RecoverableEnemy : MonoBehaviour
{
    DateTime deathTime;
    DateTime currentTime;

    bool timerSet;
    /// <summary>
    /// Respawn delay in seconds.
    /// </summary>
    public float timer = 1.5f;
    public Transform enemy;
    public ScenesManager scenesManager;
    string nameSave;
    bool isActive = true;
    private readonly string travelNote = "travelNote";
    /// <summary>
    /// Seconds since death, refreshed by Check while waiting.
    /// </summary>
    public double timeTeResp;
    EnemyController enemyController;

    private void Awake()
    {
        nameSave = nameSave + gameObject.scene.name + "_" + name + "_" + transform.position.x.ToString() + transform.position.y.ToString() + transform.position.z.ToString();
        enemyController = GetComponent<EnemyController>();

        if (gameObject.scene.name != scenesManager.homeScene)
        {
            if (!scenesManager.iventScene.Contains(gameObject.scene.name))
            {
                if (PlayerPrefs.GetInt(travelNote, 0) == 0)
                {
                    DeleteSave();
                }
            }
        }
    }

    private void OnEnable()
    {
        deathTime = new SaveLoadResource().LoadResourceTimer(nameSave, TimeSpan.FromSeconds(timer));
        currentTime = DateTime.Now;

        // With timer 1.5, a death 2 s ago spawns now and drops the saved time, while a death 1 s
        // ago leaves the spawner inactive so Check finishes the wait.
        if (currentTime - deathTime >= TimeSpan.FromSeconds(timer))
        {
            if (!enemyController.enemySpowned)
            {
                enemyController.SpownEnemy();
            }

            PlayerPrefs.DeleteKey(nameSave);
        }
        else
        {
            isActive = false;
            timerSet = true;
        } 

        // Check ends once the object is inactive, and Unity stops a disabled object's coroutines,
        // so each enable starts a fresh loop.
        StartCoroutine(Check());

    }


    private void DeleteSave()
    {
        PlayerPrefs.DeleteKey(nameSave);
    }

    IEnumerator Check()
    {
        while (gameObject.activeInHierarchy)
        {
            if (enemyController.enemySpowned && enemyController.enemyTransform == null)
            {
                enemyController.enemySpowned = false;
                isActive = false;
                // timerSet keeps a death time restored in OnEnable instead of resetting it to now.
                if (timerSet == false)
                {
                    deathTime = DateTime.Now;
                    timerSet = true;
                }

                // Saved right away so that a scene change during the wait resumes the remaining
                // time.
                new SaveLoadResource().SaveResourceTimer(nameSave, deathTime);
            }
            if (!isActive)
            {
                currentTime = DateTime.Now;
                timeTeResp = (currentTime - deathTime).TotalSeconds;

                if (currentTime - deathTime > TimeSpan.FromSeconds(timer))
                {
                    isActive = true;
                    deathTime = DateTime.Now;
                    enemyController.SpownEnemy();
                    timerSet = false;

                    PlayerPrefs.DeleteKey(nameSave);
                }
            }
            // The random 1–5 s interval means a respawn can fire up to about 5 s after the timer
            // has passed.
            yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 5f));
        }
    }
}
