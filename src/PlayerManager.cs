/*
 * Holds the player's live stats and is where the shown code changes them: each Change method
 * adjusts one value, clamps it where a maximum exists, and raises the matching GameEvent so
 * listeners can redraw. OnEnable loads saved stats, keeps only the model for the saved gender,
 * registers itself on the shared PlayerStatsSO, and derives the experience target for the loaded
 * level. The stats are written back through SaveLoadPlayer on disable, destroy, quit and pause.
 * PlayerStats rebuilds its unsaved limits and base values from the static PlayerBase both when
 * constructed and after JSON loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using TMPro;

public class PlayerManager : MonoBehaviour
{
    [Tooltip("Class wich contain all player stats")]
    public PlayerStats currentPlayerStats;
    [Tooltip("SO wich is mirror to current object. For access other object to player statements")]
	public PlayerStatsSO currentPlayerStatsSO;

	public GameObject manModel;
	public GameObject womanModel;

	public NotificationEvent notificationEvent;
	[Tooltip("Event for PlayerHP UI change")]
	public GameEvent damageEventAdd;
	[Tooltip("Event for PlayerHP UI change")]
	public GameEvent damageEventDec;
	[Tooltip("Event for goldCoin change")]
	public GameEvent goldCoinEvent;
	[Tooltip("Event for techCoin change")]
	public GameEvent techCoinEvent;
	[Tooltip("Event for keyCoin change")]
	public GameEvent keyCoinEvent;
	[Tooltip("Event for Satiety UI change")]
	public GameEvent satietyEventAdd;
	[Tooltip("Event for Satiety UI change")]
	public GameEvent satietyEventDec;
	[Tooltip("Event for Thirst UI change")]
	public GameEvent thirstEventAdd;
	[Tooltip("Event for Thirst UI change")]
	public GameEvent thirstEventDec;
	[Tooltip("Event for Power UI change")]
	public GameEvent powerEvent;
	[Tooltip("Event for EXP UI change")]
	public GameEvent expEvent;
	[Tooltip("Event for show player level in UI")]
	public GameEvent levelEvent;
	[Tooltip("Event for show player Armor")]
	public GameEvent armorEvent;
	[Tooltip("Event for show player Attack")]
	public GameEvent attackEvent;
	[Tooltip("Event for show player AttackSpeed")]
	public GameEvent attackSpeedEvent;
	[Tooltip("Event for show player MoveSpeed")]
	public GameEvent moveSpeedEvent;
	[Tooltip("Event for show current AttackRange")]
	public GameEvent attackRange;
	[Tooltip("Event for init UI player stats")]
	public GameEvent showStats;
	[Tooltip("Event for show changed player Name")]
	public GameEvent changeNameEvent;
	[Tooltip("Event for player death")]
	public GameEvent playerDeath;

	public event EventHandler healEvent;
	public event EventHandler dmgEvent;

	/// <summary>
	/// Handle of the running slow debuff. It is non-null while one is active, so GiveDebaff will
	/// not start a second.
	/// </summary>
	Coroutine debuffCoroutine;

	PlayerConroller playerConroller;
	[HideInInspector]
	public Inventory playerInventory;
    [HideInInspector]
    public PlayerAnimationController playerAnimationController;
    [HideInInspector]
    public float nextLevelMultiplier = 1;
    [HideInInspector]
    public int firstLevelExpirience = 100;
    [HideInInspector]
    public TechCoinManager techCoinManager;
	[Tooltip("Multiplier to player movement speed")]
	public float movementMultiplier = 4.0f;
    [HideInInspector]
	public string killer;
	PlayerSoundManager soundManager;
    [HideInInspector]
    public PlayerStateController stateController;

    /// <summary>
    /// Copied from the base (not current) attack values in OnEnable. Being static, they can be read
    /// without a reference to this component.
    /// </summary>
    public static int PlayerDefaultAttack;
	public static float PlayerDefaultAttackSpeed;
	public void OnEnable()
	{
		playerConroller = GetComponent<PlayerConroller>();
		playerInventory = GetComponent<Inventory>();
		playerAnimationController = GetComponent<PlayerAnimationController>();
		soundManager = GetComponent<PlayerSoundManager>();
		stateController = GetComponent<PlayerStateController>();
		techCoinManager = GetComponent<TechCoinManager>();
		// A null result leaves the inspector-set currentPlayerStats in place.
		PlayerStats _stats = new SaveLoadPlayer().LoadPlayer();
		if (_stats != null)
		{
			currentPlayerStats = _stats;
		}

		// true selects the man model, and the other model is destroyed.
		if(currentPlayerStats.playerGender == true){
			Destroy(womanModel);
			manModel.gameObject.SetActive(true);
		}
		else
		{
			Destroy(manModel);
			womanModel.gameObject.SetActive(true);
		}

        // Other objects reach the live stats through this reference; for example, ResourceDetector
        // reads its detect radius via playerStatsSO.playerManager.
        currentPlayerStatsSO.playerManager = this;
		nextLevelMultiplier = PlayerStats.playerBase.nextLevelMultiplier;
		firstLevelExpirience = PlayerStats.playerBase.firstLevelExpirience;
		// Must run after the two fields above are set, because the target is computed from them
		// and from the loaded level.
		ChangeNextLevelExp();
		PlayerDefaultAttack = currentPlayerStats.playerAttackPower;
		PlayerDefaultAttackSpeed = currentPlayerStats.playerAttackSpeed;
        // Asks UI listeners to draw every stat once the loaded values are in place.
        showStats.Raise();
	}
	public void OnDisable()
	{
		// Saving happens on disable, destroy, quit and pause, so stats are written however the
		// object or app goes away. PlayerPrefs.Save flushes PlayerPrefs to disk.
		new SaveLoadPlayer().SavePlayer(currentPlayerStats); 
		PlayerPrefs.Save();
	}
	public void OnDestroy()
	{
		new SaveLoadPlayer().SavePlayer(currentPlayerStats); 
		PlayerPrefs.Save();
	}
	void OnApplicationQuit()
    {
        new SaveLoadPlayer().SavePlayer(currentPlayerStats); 
		PlayerPrefs.Save();
    }
	void OnApplicationPause(bool pauseStatus)
   	{
	   // Only the switch into pause saves; resuming passes false and does nothing.
	   if(pauseStatus)
		{
			new SaveLoadPlayer().SavePlayer(currentPlayerStats); 
			PlayerPrefs.Save();
		}
   	}

	/// <summary>
	/// Only SetGoodMode sets this, and nothing here clears it. Once it is set, ChangePlayerHP
	/// ignores both damage and healing.
	/// </summary>
	bool goodMode = false;

    public void SetGoodMode()
	{
		goodMode = true;
	}

	[HideInInspector]
	public bool canGiveDamage = true;
	/// <summary>
	/// Positive damage hurts and negative damage heals. Heals and isDecrement calls subtract the
	/// raw value. Other damage is reduced by a third of the current armor (integer division), but
	/// never below 1. For example, damage 10 with armor 9 gives 10 - 3 = 7, while armor 40 gives 10
	/// - 13 = -3, which is raised to 1. Zero damage without isDecrement changes nothing.
	/// </summary>
	public void ChangePlayerHP(int damage, string assasin, bool isDecrement = false)
	{
		if(canGiveDamage && !goodMode)
		{
			if(damage < 0 || isDecrement)
			{
				currentPlayerStats.playerCurrentHP -= damage;
			}
			else if(damage != 0)
			{
				int armorResistance = currentPlayerStats.playerCurrentArmor/3;
				damage -= armorResistance;
				if(damage <= 0)
					damage = 1;
				currentPlayerStats.playerCurrentHP -= damage;
			}

			// Healing can overshoot, so HP is capped at the maximum.
			if(currentPlayerStats.playerCurrentHP > currentPlayerStats.playerMaximumHP)
				currentPlayerStats.playerCurrentHP = currentPlayerStats.playerMaximumHP;

			// Pins HP at 0, records the killer, informs the inventory and raises the death event,
			// then sets the flag, counter, animation and movement stop. The assasin strings
			// "Satiety" and "Thirst" select the death kind passed to LocReporter.
			if(currentPlayerStats.playerCurrentHP <= 0)
			{
				currentPlayerStats.playerCurrentHP = 0;
				killer = assasin;
				playerInventory.OnDie(assasin);

				playerDeath.Raise();
				currentPlayerStats.isDie = true;
				currentPlayerStats.playerDieCount++;
				playerAnimationController.PlayerDieEnable();
				playerConroller.PlayerStop();
				if(assasin == "Satiety")
					LocReporter.Death("feed", assasin);
				else if (assasin == "Thirst")
					LocReporter.Death("water", assasin);
				else
					LocReporter.Death("health", assasin);
			}

			// Uses the damage after armor, so the floating text and UI show the amount actually
			// taken. Healing shows the positive amount.
			if(damage > 0)
			{
				if(dmgEvent != null)
					dmgEvent(transform, new TextEmitEventArgs(damage.ToString()));
				damageEventDec.Raise(); 
			}
			else if(damage < 0)
			{
				if(healEvent != null)
					healEvent(transform, new TextEmitEventArgs((-1 * damage).ToString()));
				damageEventAdd.Raise();
			}
				
		}
		
	}

	public void NewSession()
	{
		currentPlayerStats.playerSessionNumber++;
	}
	public void AddTraveleIsland(string _islandName)
	{
		// Find yields null when no entry equals the name, so the island is added only once.
		if(currentPlayerStats.traveledIslands.Find(someIsland => someIsland == _islandName) == null)
		{
			currentPlayerStats.traveledIslands.Add(_islandName);
		}
	}
	public bool IsIslandTraveled(string _islandName)
	{
		if(currentPlayerStats.traveledIslands.Find(someIsland => someIsland == _islandName) == null)
		{
			return false;
		}
		return true;
	}
	public void ChangeName(string _name)
	{
		currentPlayerStats.playerName = _name;
		changeNameEvent.Raise();
	}
	public void ChangeGoldCoin(int change)
	{ 
		currentPlayerStats.goldCoin += change;
		goldCoinEvent.Raise();
	}
	public void ChangeTechCoin(int change, bool collect = false)
	{ 
		currentPlayerStats.techCoin += change;
		// With collect set, the change is also added to collectedTechCoin; otherwise only the
		// balance moves.
		if(collect)
		{
			currentPlayerStats.collectedTechCoin += change;
		}
		techCoinEvent.Raise();
	}
	public void ChangeKeyCoin(int change)
	{ 
		currentPlayerStats.keyCoin += change;
		keyCoinEvent.Raise();
	}

	public void ChangeInventory(int size, bool isPositive)
	{
		playerInventory.ChangeSize(size, isPositive);
	}

	/// <summary>
	/// Adjusts the current food drain value. DefParams resets it to playerFoodDecrement on every
	/// construction or load.
	/// </summary>
	public void ChangeFoodDecrement(int decrement)
	{
		currentPlayerStats.playerCurrentFoodDecrement += decrement;
	}
	/// <summary>
	/// The sign is inverted: a positive value lowers satiety, while a negative value raises it and
	/// plays the eat sound. The result is clamped to 0..max; for example, satiety 95 with max 100
	/// and change -20 gives 115, capped to 100. Zero raises no event.
	/// </summary>
	public void ChangePlayerSatiety(int changeSatiety)
	{
        if (changeSatiety < 0)
            soundManager.PlayerEat();
		currentPlayerStats.playerCurrentSatiety -= changeSatiety;
		if(currentPlayerStats.playerCurrentSatiety > currentPlayerStats.playerMaximumSatiety)
		{
			currentPlayerStats.playerCurrentSatiety = currentPlayerStats.playerMaximumSatiety;
		}
		if(currentPlayerStats.playerCurrentSatiety < 0)
		{
			currentPlayerStats.playerCurrentSatiety = 0;
		}
		if(changeSatiety > 0)
		{
			satietyEventDec.Raise(); 
		}
		else if(changeSatiety < 0)
		{
			satietyEventAdd.Raise(); 
		}
	}

	public void ChangeWaterDecrement(int decrement)
	{
		currentPlayerStats.playerCurrentWaterDecrement += decrement;
	}
	/// <summary>
	/// Uses the same inverted sign and clamping as ChangePlayerSatiety, with the drink sound on
	/// negative values.
	/// </summary>
	public void ChangePlayerThirst(int changeThirst)
	{
        if (changeThirst < 0)
            soundManager.PlayerDrink();
		currentPlayerStats.playerCurrentThirst -= changeThirst;
		if(currentPlayerStats.playerCurrentThirst > currentPlayerStats.playerMaximumThirst)
		{
			currentPlayerStats.playerCurrentThirst = currentPlayerStats.playerMaximumThirst;
		}
		if(currentPlayerStats.playerCurrentThirst < 0)
		{
			currentPlayerStats.playerCurrentThirst = 0;
		}
		if(changeThirst > 0)
		{
			thirstEventDec.Raise(); 
		}
		else if(changeThirst < 0)
		{
			thirstEventAdd.Raise(); 
		}
	}

	/// <summary>
	/// A positive changePower spends power. The value is clamped to 0..max, and powerEvent is
	/// raised even when nothing changed.
	/// </summary>
	public void ChangePlayerPower(int changePower)
	{
		currentPlayerStats.playerCurrentPower -= changePower;
		if(currentPlayerStats.playerCurrentPower > currentPlayerStats.playerMaximumPower)
		{
			currentPlayerStats.playerCurrentPower = currentPlayerStats.playerMaximumPower;
		}
		if(currentPlayerStats.playerCurrentPower < 0)
		{
			currentPlayerStats.playerCurrentPower = 0;
		}
		powerEvent.Raise(); 
	}

	/// <summary>
	/// The target is subtracted at most once, so a single call raises at most one level and any
	/// surplus stays in playerCurrentExperience. For example, current 90, target 100 and gain 30
	/// give 120, which leaves 20 and raises the level by 1.
	/// </summary>
	public void ChangePlayerExp(int changeExp)
	{
		currentPlayerStats.playerCurrentExperience += changeExp;
		if(currentPlayerStats.playerCurrentExperience >= currentPlayerStats.playerNextLevelExperience)
		{
			currentPlayerStats.playerCurrentExperience -= currentPlayerStats.playerNextLevelExperience;
			ChangePlayerLevel();
		}
		expEvent.Raise(); 
	}
	/// <summary>
	/// The target is firstLevelExpirience multiplied by nextLevelMultiplier once per level above 1,
	/// rounding after each step. With 100 and 1.5, level 1 needs 100, level 2 needs 150, level 3
	/// needs 225 and level 4 needs round(337.5) = 338.
	/// </summary>
	void ChangeNextLevelExp()
	{
		long nextLevelExp = firstLevelExpirience;
		for (int i = 1; i < currentPlayerStats.playerCurrentLevel; i++)
		{
			nextLevelExp = (long)Mathf.Round(nextLevelExp * nextLevelMultiplier);
		}
		currentPlayerStats.playerNextLevelExperience = nextLevelExp;
	}
	public void ChangePlayerLevel()
	{	
		currentPlayerStats.playerCurrentLevel++;
		ChangeNextLevelExp();
		ParticlesManager.conreteParticleType = ParticleType.PlayerLvlUp;
		levelEvent.Raise(); 
		// expEvent is raised as well because the experience target has just changed.
		expEvent.Raise(); 

		notificationEvent.Raise(currentPlayerStats.playerCurrentLevel.ToString(), NotificationType.NewLevel);
		LocReporter.LevelUp();
	}
	/// <summary>
	/// Armor, attack and attack speed changes are unclamped deltas on the current values. DefParams
	/// resets these current values to base on load.
	/// </summary>
	public void ChangePlayerArmor(int changeArmor)
	{
		currentPlayerStats.playerCurrentArmor = currentPlayerStats.playerCurrentArmor + changeArmor;
		armorEvent.Raise(); 
	}
	 
	public void ChangePlayerAttack(int changeAttack)
	{
		currentPlayerStats.playerCurrentAttackPower = currentPlayerStats.playerCurrentAttackPower + changeAttack;
		attackEvent.Raise();
	}

	public void ChangePlayerAttackSpeed(float changeAttackSpeed)
	{
		currentPlayerStats.playerCurrentAttackSpeed = currentPlayerStats.playerCurrentAttackSpeed + changeAttackSpeed;
		attackSpeedEvent.Raise(); 
	}

	/// <summary>
	/// changeMoveSpeed is in hundredths, so +10 adds 0.1 to the current speed. The NavMeshAgent
	/// speed becomes that value times movementMultiplier; for example, 1.1 × 4 gives 4.4.
	/// </summary>
	public void ChangePlayerMoveSpeed(float changeMoveSpeed)
	{
		currentPlayerStats.playerCurrentMovementSpeed = currentPlayerStats.playerCurrentMovementSpeed + changeMoveSpeed/100;
		GetComponent<NavMeshAgent>().speed = currentPlayerStats.playerCurrentMovementSpeed * movementMultiplier;
		moveSpeedEvent.Raise();
	}
	/// <summary>
	/// Not a delta: it uses the given distance when that exceeds the base range and otherwise falls
	/// back to the base, so passing 0 restores the default.
	/// </summary>
	public void ChangePlayerAttackRange(float changeAttackDistance)
	{
		if(changeAttackDistance > currentPlayerStats.playerAttackDistance)
			currentPlayerStats.playerCurrentAttackDistance = changeAttackDistance;
		else
			currentPlayerStats.playerCurrentAttackDistance = currentPlayerStats.playerAttackDistance;
		attackRange.Raise();
	}

	/// <summary>
	/// Calls made while a debuff is active are dropped, not queued or refreshed.
	/// </summary>
	public void GiveDebaff(float attackSpeedDecrease, float movementSpeedDecrease, float time)
	{
		if(debuffCoroutine == null)
		{
			debuffCoroutine = StartCoroutine(DebufCoroutine(attackSpeedDecrease, movementSpeedDecrease, time));
		}
	}
	/// <summary>
	/// Applies the decreases as negative deltas, waits, then adds the same amounts back, so changes
	/// made in the meantime are kept. Clearing the handle last allows the next debuff.
	/// </summary>
	private IEnumerator DebufCoroutine(float attackSpeedDecrease, float movementSpeedDecrease, float time)
	{
		ChangePlayerMoveSpeed(-1*movementSpeedDecrease);
		ChangePlayerAttackSpeed(-1*attackSpeedDecrease);
		yield return new WaitForSeconds(time);
		ChangePlayerMoveSpeed(movementSpeedDecrease);
		ChangePlayerAttackSpeed(attackSpeedDecrease);

		debuffCoroutine = null;
	}
	public void ShowStats()
	{
		showStats.Raise();
	}

}


/// <summary>
/// Fields marked NonSerialized are not written by JsonUtility and are rebuilt by DefParams. Only
/// progress values such as current HP, level, coins and islands persist.
/// </summary>
[System.Serializable]
public class PlayerStats
{
	public string localID = string.Empty;
	public string googleID = string.Empty;
	public int playerSessionNumber;
	[NonSerialized]
	public static PlayerBase playerBase = new PlayerBase();
	
	[NonSerialized]
	public int playerMaximumHP = 100;
	public int playerCurrentHP = 100;
	[NonSerialized]
	public int playerFoodDecrement;
	[NonSerialized]
	public int playerCurrentFoodDecrement;
	[NonSerialized]
	public int playerWaterDecrement; 
	[NonSerialized]
	public int playerCurrentWaterDecrement; 
	[NonSerialized]
	public int playerMaximumPower = 100;
	public int playerCurrentPower = 100;
	[NonSerialized]
	public int playerMaximumSatiety = 100;
	public int playerCurrentSatiety = 100;
	[NonSerialized]
	public int playerMaximumThirst = 100;
	public int playerCurrentThirst = 100;
	/// <summary>
	/// The level is saved but the experience target is not; PlayerManager recomputes the target
	/// from this level in OnEnable.
	/// </summary>
	public int playerCurrentLevel = 1;
	[NonSerialized]
	public long playerNextLevelExperience = 100;
	public long playerCurrentExperience = 0;
	[NonSerialized]
	public int playerAttackPower = 7;
	[NonSerialized]
	public int playerCurrentAttackPower = 5;
	[NonSerialized]
	public float playerAttackSpeed = 1.0f;
	[NonSerialized]
	public float playerCurrentAttackSpeed = 1.0f;
	[NonSerialized]
	public float playerMovementSpeed = 1.0f;
	[NonSerialized]
	public float playerCurrentMovementSpeed = 1.0f;
	[NonSerialized]
	public int playerArmor = 0;
	[NonSerialized]
	public int playerCurrentArmor = 0;
	public bool playerGender = true;
	public string playerName = "NoNamedPlayer";
	public int playerDieCount;
	public bool isDie = false;
	[NonSerialized]
	public float playerAttackDistance = 1.75f;
	[NonSerialized]
	public float playerCollectDistance = 0.55f;
	[NonSerialized]
	public float playerCurrentAttackDistance = 1.75f;
	[NonSerialized]
	public float playerDetectEnemyRadius = 10.0f;
	[NonSerialized]
	public float playerDetectResourceRadius = 6.0f;
	public int goldCoin = 50;
	public int techCoin = 5;
	public int keyCoin = 5;
	public bool isSpawnInLocation;
	public int collectedTechCoin;

	public string fromIsland = "L01_Home";
	public string toIsland;
	public List<string> traveledIslands = new List<string>();
	public bool inWalking;
	public float timeWalking;
	public bool isDeveloper;
	public PlayerClass playerClass;
	[NonSerialized]
	public float currentPlayerAttackBonus;
	[NonSerialized]
	public float currentPlayerGatheringBonus;
	[NonSerialized]
	public float currentPlayerCraftTimeImprovementBonus;

	/// <summary>
	/// Running DefParams here gives any new instance the playerBase limits.
	/// </summary>
	public PlayerStats()
    {
        DefParams(this);
    }
    public static PlayerStats CreateFromJson(string jsonString)
    {
        // DefParams runs again after FromJson, so the loaded object gets base values and clamping
        // however JsonUtility built it.
        PlayerStats loadedStats = JsonUtility.FromJson<PlayerStats>(jsonString);
        DefParams(loadedStats);
        return loadedStats;
    }

	/// <summary>
	/// Copies base values, then resets each current stat from its base, so the base must be written
	/// first. Saved current values are clamped down to the maximums. Only the bonus matching
	/// playerClass is set, and the others stay at their existing value.
	/// </summary>
	private static void DefParams(PlayerStats _playerStats)
	{
		_playerStats.playerMaximumHP = playerBase.playerMaximumHP;
        _playerStats.playerMaximumPower = playerBase.playerMaximumPower;
        _playerStats.playerMaximumSatiety = playerBase.playerMaximumSatiety;
        _playerStats.playerFoodDecrement = playerBase.playerFoodDecrement;
        _playerStats.playerMaximumThirst = playerBase.playerMaximumThirst;
        _playerStats.playerWaterDecrement = playerBase.playerWaterDecrement;
		_playerStats.playerNextLevelExperience = playerBase.playerNextLevelExperience;
        _playerStats.playerAttackPower = playerBase.playerAttackPower;
        _playerStats.playerAttackSpeed = playerBase.playerAttackSpeed;
        _playerStats.playerMovementSpeed = playerBase.playerMovementSpeed;
        _playerStats.playerArmor = playerBase.playerArmor;
        _playerStats.playerAttackDistance = playerBase.playerAttackDistance;
        _playerStats.playerCollectDistance = playerBase.playerCollectDistance;
        _playerStats.playerDetectEnemyRadius = playerBase.playerDetectEnemyRadius;
        _playerStats.playerDetectResourceRadius = playerBase.playerDetectResourceRadius;
		_playerStats.playerCurrentAttackDistance = _playerStats.playerAttackDistance;
		_playerStats.playerCurrentArmor = _playerStats.playerArmor;
		_playerStats.playerCurrentAttackPower = _playerStats.playerAttackPower;
		_playerStats.playerCurrentAttackSpeed = _playerStats.playerAttackSpeed;
		_playerStats.playerCurrentFoodDecrement = _playerStats.playerFoodDecrement;
		_playerStats.playerCurrentMovementSpeed = _playerStats.playerMovementSpeed;
		_playerStats.playerCurrentWaterDecrement = _playerStats.playerWaterDecrement;


		// Only upper bounds are enforced here; for example, saved HP 120 with a maximum of 100
		// becomes 100.
		if(_playerStats.playerCurrentHP > _playerStats.playerMaximumHP)
            _playerStats.playerCurrentHP = _playerStats.playerMaximumHP;
        if(_playerStats.playerCurrentPower > _playerStats.playerMaximumPower)
            _playerStats.playerCurrentPower = _playerStats.playerMaximumPower;
        if(_playerStats.playerCurrentSatiety > _playerStats.playerMaximumSatiety)
            _playerStats.playerCurrentSatiety = _playerStats.playerMaximumSatiety;
        if(_playerStats.playerCurrentThirst > _playerStats.playerMaximumThirst)
            _playerStats.playerCurrentThirst = _playerStats.playerMaximumThirst;
		switch(_playerStats.playerClass)
		{
			case PlayerClass.Pirate:
				_playerStats.currentPlayerAttackBonus = playerBase.playerAttackBonus;
				break;
			case PlayerClass.Inventor:
				_playerStats.currentPlayerGatheringBonus = playerBase.playerGatheringBonus;
				break;
			case PlayerClass.Sailor:
				_playerStats.currentPlayerCraftTimeImprovementBonus = playerBase.playerCraftTimeImprovementBonus;
				break;
		}
	}
}
