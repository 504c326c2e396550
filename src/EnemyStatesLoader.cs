/*
 * Base enemy stats are loaded from JSON into an asset and looked up by type and level. The loader
 * component fetches them in Awake from its inspector values, and again in Init after
 * ControlledEnemy has set type and level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EnemyBaseStateList
{
    public List<EnemyBaseState> baseStates;
}

[CreateAssetMenu(menuName = "Enemy/BaseStateStorage")]
public class EnemyBaseStateStorage : ScriptableObject
{
    public  EnemyBaseStateList stateList;

    public void Init(string _json)
    {
        // Overwrites the existing stateList in place instead of replacing the object.
        JsonUtility.FromJsonOverwrite(_json, stateList);
    }

    public EnemyBaseState GetBaseStates(EnemyType _enemyType, int _level)
    {


        // Returns the first entry matching both type and level, or null when none matches.
        return stateList.baseStates.Find(item => item.enemyType == _enemyType && item.enemyLevel == _level);
    }


}

public class EnemyStatesLoader : MonoBehaviour
{
    public EnemyBaseStateStorage stateStorage; 
    public EnemyType enemyType;
    [HideInInspector]
    public EnemyBaseState baseState;
    public int enemyLevel = 1;

    private void Awake()
    {
        baseState = stateStorage.GetBaseStates(enemyType, enemyLevel);
    }

    public void Init()
    {
        baseState = stateStorage.GetBaseStates(enemyType, enemyLevel);
    }

}
