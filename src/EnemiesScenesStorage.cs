/*
 * Shared asset holding the enemy scene settings, the currently registered spawners and the
 * per-spawner save records. Records are found by key with linear Find calls, and adding a record
 * updates an existing one in place. When the asset is disabled, the settings and the saves are
 * written to PlayerPrefs as JSON. The Init methods replace them from JSON, and loading the saves
 * raises AllSaveLoaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Additional/Create EnemiesScenesStorage", fileName = "EnemiesScenesStorage")]
public class EnemiesScenesStorage : ScriptableObject
{
    public ConcreteSceneEnemiesList concreteSceneEnemies = new ConcreteSceneEnemiesList(); 

    public List<ControlledEnemy> controlledEnemiesList = new List<ControlledEnemy>();
    public AllEnemiesSave allEnemiesSave = new AllEnemiesSave();

    public void OnDisable()
    {
        // Both strings go under fixed keys; restoring them means passing the stored JSON to the
        // matching Init method.
        PlayerPrefs.SetString("EnemiesScenesStorage", SaveEnemiesSettings());
        PlayerPrefs.SetString("allEnemiesSave", SaveAllEnemiesSave());
    }

    public void AddEnemy(ControlledEnemy _controlledEnemy) 
    {
        controlledEnemiesList.Add(_controlledEnemy); 
    } 

    public void RemoveEnemy(ControlledEnemy _controlledEnemy)
    {
        controlledEnemiesList.Remove(_controlledEnemy); 
    }

    public void InitEnemiesSettings(string _json)
    {
        // Replaces the whole settings object, so references held to the old one keep the old data.
        concreteSceneEnemies = JsonUtility.FromJson<ConcreteSceneEnemiesList>(_json);
    }
    public string SaveEnemiesSettings()
    {
        return JsonUtility.ToJson(concreteSceneEnemies); 
    }

    #region save load
    public void InitAllEnemiestSave(string _json)
    {
        // Subscribers are notified only after the new save object is in place.
        allEnemiesSave = JsonUtility.FromJson<AllEnemiesSave>(_json);
         if(AllSaveLoaded != null)
            AllSaveLoaded(this, new EventArgs());
    }

    public event EventHandler AllSaveLoaded;

    public string SaveAllEnemiesSave()
    {
        // Stamps the current GameManager id on the saves before serializing them.
        allEnemiesSave.localID = GameManager.currentID;
        return JsonUtility.ToJson(allEnemiesSave);

    }
    /// <summary>
    /// Нужно для того, чтобы убрать сохранение убитых врагов. 
    /// </summary>
    public void ClearAllEnemiesSave()
    {
        // Empties the record list but keeps localID.
        allEnemiesSave.enemySaves.Clear(); 
    }

    public EnemySave GetCocreteEnemySave(string _name)
    {
        return allEnemiesSave.enemySaves.Find(someSave => someSave.enemyName == _name);
    }

    public bool IsConcreteEnemySave(string _name)
    {
        // True for any record under the key, whether dead or alive.
        if(allEnemiesSave.enemySaves.Find(someSave => someSave.enemyName == _name) != null)
        {
            return true; 
        }
        return false; 
    }

    public bool IsConcreteEnemyDead(string _name)
    {
        if(allEnemiesSave.enemySaves.Find(someSave => someSave.enemyName == _name && someSave.enemyDead) != null)
        {
            return true; 
        }
        return false;
    }
    #endregion

    #region Свойства для концертных врагов для сохранения.

    public EnemySave GetConcreteSave(string _name)
    {
        // Unlike GetCocreteEnemySave, this returns only a dead record.
        return allEnemiesSave.enemySaves.Find(someSave => someSave.enemyName == _name && someSave.enemyDead);
    }

    public void RemoveConcreteEnemySave(string _name)
    {
        EnemySave enemySave = allEnemiesSave.enemySaves.Find(someSave => someSave.enemyName == _name);

        if(enemySave != null)
        {
            allEnemiesSave.enemySaves.Remove(enemySave);
        }
    }

    public void AddConcreteEnemySave(string _name, ConcreteEnemy _enemy, bool _isDead)
    {
        // Keeps one record per key: an existing record is overwritten and its enemyPlaced flag
        // keeps its old value.
        EnemySave enemySave = allEnemiesSave.enemySaves.Find(someSave => someSave.enemyName == _name);

        if(enemySave == null)
        {
            allEnemiesSave.enemySaves.Add(new EnemySave(_name, _enemy, _isDead)); 
        }
        else
        {
            enemySave.enemyConcrete = _enemy; 
            enemySave.enemyDead = _isDead; 
        }
    }



    #endregion
}
