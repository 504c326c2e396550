/*
 * Serializable bundle of enemy tuning values: fields shared by every enemy plus groups for
 * specific enemy kinds, marked by the existing comments. It holds data only and enforces no ranges
 * or checks.
 */
using System;

[Serializable]
public class EnemyBaseState {
    /// <summary>
    /// Nothing here ties this tag to which field groups are filled.
    /// </summary>
    public EnemyType enemyType;
    //Default 'Enemy' Charactericts
    public int maximumHP;
    public float playerDetectRadius;
    public float callRadius;
    public float addAgroRadius;
    public float attackCloseRange;
    public int attackClosePower;
    public float attackCloseRate;
    public int giveExpirience;
    public int enemyLevel;
    public float movementSpeed;
    //Soldier
    public float timeToStay;
    //Radioactive
    public float increaseSpeedRange;
    public float increaseSpeedValue;
    public float increaseSpeedTime;
    //Embitterment
    public float attackDistanceRange;
    public int attackDistancePower;
    public float attackDistanceRate;
    //Paraliser
    public float attackSpeedDecrease;
    public float movementSpeedDecrease;
    public float timeDebuff;
    public float chance;
    //Healer
    public float hillRange;
    public int hillPower;
    public float hillRate;
    //Monarch
    public float peaceRadius;

    
}
