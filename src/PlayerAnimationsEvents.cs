/*
 * Applies the player's hits to the current enemy, resolves each gathering or interaction step
 * against the current target, and plays the footsteps, sounds, shot effects and weapon trails that
 * go with them. Its methods read and reset the shared PlayerStateController, clearing fields such
 * as inAttack, inCollect, currentEnemy, currentResource and stateEnum so the decisions can pick a
 * new state. Start has to run before the other methods, because the controller and the sound
 * manager are fetched there from parent objects. Results leave through GameEvent assets, static
 * and instance C# events, and the inventory.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class PlayerAnimationsEvents : MonoBehaviour
{
    public WorkbenchManager workbenchManager;
    public ParticleSystem leftFootParticle;
    public ParticleSystem rightFootParticle;
    public Inventory inventory;
    public InterfaceControllerSO interfaceControllerSO;
    public PlayerShipStuffStorage stuffStorageSO;
    public PlayerChestsStorage chestsStorageSO;
    public GameEvent playerAttackEvent;
    public GameEvent playerPickUpEvent;
    public GameEvent shotParticleEvent;

    private PlayerSoundManager playerSoundManager;

    private PlayerStateController playerStateController;

    /// <summary>
    /// Static, so one subscription receives these from every instance; they are raised when a
    /// resource is used up and when an enemy dies.
    /// </summary>
    public static event EventHandler noResourceEvent;
    public static event EventHandler noEnemyEvent;
    public event EventHandler OnEnemyDeadEvent;
    public event EventHandler onDealDamage;


    /// <summary>
    /// Reused for every footprint; only rotation and position are changed before each emit.
    /// </summary>
    ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
    private const int superAttackMultiplier = 2;

    /// <summary>
    /// Compared with GameObject.layer, so each value has to match the index of the same layer in
    /// the project's layer settings; the Default layer is 0.
    /// </summary>
    private const int resourceLayer = 8;
    private const int lootBoxLayer = 11;
    private const int restorableObjectLayer = 12;
    private const int techResourceLayer = 13;
    private const int playerChestLayer = 15;
    private const int speakingObjectLayer = 16;
    private const int playerBodyLayer = 19;
    private const int workbenchLayer = 22;
    private const int repairLayer = 23;
    private const int shipChestLayer = 25;

    public MeleeWeaponTrail swordAxeTrail;
    public MeleeWeaponTrail pickaxeTrail;
    public MeleeWeaponTrail hoeTrail;
    public MeleeWeaponTrail spearTrail;
    public MeleeWeaponTrail handRightTrail;
    public MeleeWeaponTrail handLeftTrail;
    public Transform pistol;
    public Transform rifle;
    public Vector3SO gunPosition;

    private void Start()
    {
        emitParams = new ParticleSystem.EmitParams();
        // Looks up both components in parents, so this component must sit on or below the object
        // that carries them.
        playerStateController = GetComponentInParent<PlayerStateController>();
        playerSoundManager = GetComponentInParent<PlayerSoundManager>();
    }


    /// <summary>
    /// Damage is power plus the truncated bonus share: power 7 with bonus 0.25 gives 7 + (int)1.75
    /// = 8. The damage event carries the text with the enemy as sender, and the inventory's
    /// OnAttack is told of each landed hit.
    /// </summary>
    public void MakeDamageToEnemy()
    {
        // Read before the hit is applied, so the exit test can tell whether the attack animation
        // changed during this call.
        AttackAnimation attackAnimation = playerStateController.playerStatsSO.attackAnimation;
        if(playerStateController.currentEnemy != null)
        {
            int damage = playerStateController.playerManager.currentPlayerStats.playerCurrentAttackPower 
            + (int)(playerStateController.playerManager.currentPlayerStats.playerCurrentAttackPower 
            * playerStateController.playerManager.currentPlayerStats.currentPlayerAttackBonus);
            onDealDamage?.Invoke(playerStateController.currentEnemy, new TextEmitEventArgs(damage.ToString()));
            playerAttackEvent.Raise();
            playerStateController.currentEnemy.GetComponent<MobHealth>().MobDamage(damage);
            playerStateController.playerInventory.OnAttack();
        }
        // && binds tighter than ||, so the attack ends in three cases: no button is held and the
        // player is not under attack; the button or an attack is still active but the enemy is
        // dead; or the attack animation changed.
        if (!playerStateController.attackButtonPressed.value && !playerStateController.isAttacked ||
        (playerStateController.attackButtonPressed.value || playerStateController.isAttacked)
         && (playerStateController.currentEnemy != null && playerStateController.currentEnemy.GetComponent<MobHealth>().enemyDead) ||
            attackAnimation != playerStateController.playerStatsSO.attackAnimation)
        {
            // The first and last exit conditions do not require a current enemy, so it is read
            // only when one is set.
            MobHealth mobHealth = playerStateController.currentEnemy != null ? playerStateController.currentEnemy.GetComponent<MobHealth>() : null;
            if (mobHealth != null && mobHealth.enemyDead)
            {
                // On a kill, the quest event reports one kill of the enemy's type, and the farm
                // report sends that type, the equipment string and the enemy's experience.
                noEnemyEvent.Invoke(this, new EventArgs());
                OnEnemyDeadEvent.Invoke(this, new KillQuestEventArgs(1, QuestType.Kill, mobHealth.enemyType));
                LocReporter.Farm(ObjectType.enemy.ToString(), mobHealth.enemyType.ToString(), 
                inventory.GetEquipmentString(), mobHealth.Expirience);
            }
            // Clears the enemy in both the controller and the detector and withdraws the attack
            // permission, so no stale target or grant is left for the attack action.
            playerStateController.animatorController.PlayerAttackDisable();
            playerStateController.stateEnum = PlayerStateEnum.Deffault;
            playerStateController.inAttack = false;
            playerStateController.currentEnemy = null;
            playerStateController.playerConroller.playerCanAttackEnemy = false;
            playerStateController.enemyDetector.currentEnemy = null;
            playerStateController.PlayerNotAttacked();
        }
    }

    /// <summary>
    /// Works like MakeDamageToEnemy with the damage doubled, so 8 becomes 16. It does not call
    /// OnAttack, has no animation-change exit and sends no farm report on a kill.
    /// </summary>
    private void MakeSuperDamageToEnemy()
    {
        if (playerStateController.currentEnemy != null)
        {
            int damage = (playerStateController.playerManager.currentPlayerStats.playerCurrentAttackPower 
            + (int)(playerStateController.playerManager.currentPlayerStats.playerCurrentAttackPower 
            * playerStateController.playerManager.currentPlayerStats.currentPlayerAttackBonus))
             * superAttackMultiplier;
            onDealDamage?.Invoke(playerStateController.currentEnemy, new TextEmitEventArgs(damage.ToString()));
            playerAttackEvent.Raise();
            playerStateController.currentEnemy.GetComponent<MobHealth>().MobDamage(damage);
        }
        if (!playerStateController.attackButtonPressed.value && !playerStateController.isAttacked ||
        (playerStateController.attackButtonPressed.value || playerStateController.isAttacked)
         && (playerStateController.currentEnemy != null && playerStateController.currentEnemy.GetComponent<MobHealth>().enemyDead))
        {
            MobHealth mobHealth = playerStateController.currentEnemy != null ? playerStateController.currentEnemy.GetComponent<MobHealth>() : null;
            if (mobHealth != null && mobHealth.enemyDead)
            { 
                noEnemyEvent.Invoke(this, new EventArgs());
                OnEnemyDeadEvent.Invoke(this, new KillQuestEventArgs(1, QuestType.Kill, mobHealth.enemyType));
            }
            playerStateController.animatorController.PlayerAttackDisable();
            playerStateController.stateEnum = PlayerStateEnum.Deffault;
            playerStateController.inAttack = false;
            playerStateController.currentEnemy = null;
            playerStateController.playerConroller.playerCanAttackEnemy = false;
            playerStateController.enemyDetector.currentEnemy = null;
            playerStateController.PlayerNotAttacked();
        }
    }
    private void StartMakeDamageToEnemy()
    {

    }



    /// <summary>
    /// Stops the collect animation and withdraws the permission if the target was deactivated; a
    /// missing target is left alone.
    /// </summary>
    public void StartTakeResource()
    {
        if (playerStateController.currentResource != null)
        {
            if (!playerStateController.currentResource.gameObject.activeInHierarchy)
            {
                playerStateController.animatorController.PlayerCollectDisable();
                playerStateController.playerConroller.playerCanCollectResource = false;
            }
        }
    }

    /// <summary>
    /// Applies one gathering or interaction step chosen by the target's layer, then ends collecting
    /// if the target is gone. The instrument is read first, so the end test can spot a change made
    /// during the step.
    /// </summary>
    public void TakeResource()
    {
        InstrumentType startInstrumentType = playerStateController.playerStatsSO.instrumentType;

        // The pick-up event is raised for each step taken with any instrument but the hand, before
        // the target is checked.
        if (startInstrumentType != InstrumentType.Hand)
        {
            playerPickUpEvent.Raise();
        }
        if (playerStateController.currentResource != null)
        {

            switch (playerStateController.currentResource.gameObject.layer)
            {
                case resourceLayer:
                    CollectableGameObject collectableGameObject = 
                        playerStateController.currentResource.gameObject.GetComponent<CollectableGameObject>();

                    collectableGameObject.CollectingResource();

                    // OnAttack is called for any instrument but the hand, as read from the
                    // animator controller rather than the stats asset.
                    if (playerStateController.animatorController.instrumentType != InstrumentType.Hand)
                    {                        
                        playerStateController.playerInventory.OnAttack();
                    }

                    // Rewards are given once the strength points reach exactly zero: experience,
                    // the drop container's items, and a farm report whose loot key is empty when
                    // the resource has no container.
                    if (collectableGameObject.strengthPoints == 0)
                    {
                        noResourceEvent.Invoke(this, new EventArgs());
                        if (playerStateController.playerStatsSO.instrumentType == InstrumentType.Hand)
                        {
                            playerSoundManager.PickUpResource();
                        }
                        playerStateController.playerStatsSO.ChangeExp(collectableGameObject.expPoint);
                        // Read from the detector's resource rather than currentResource; the
                        // collect action sets the two equal.
                        DropContainer resourceDropContainer = playerStateController.resourceDetector.currentResource.gameObject.GetComponent<DropContainer>();
                        playerStateController.playerInventory.AddItems(resourceDropContainer, true);
                        LocReporter.Farm(ObjectType.source.ToString(), resourceDropContainer != null ? resourceDropContainer.lootKey : string.Empty, 
                        inventory.GetEquipmentString(), collectableGameObject.expPoint);
                    }
                    break;
                case lootBoxLayer:
                    DropContainer dropContainer = playerStateController.resourceDetector.currentResource.gameObject.GetComponent<DropContainer>();
                    playerStateController.playerInventory.AddItems(dropContainer, true);
                    break;
                case restorableObjectLayer:
                    RestorableObject restorableObject = playerStateController.currentResource.gameObject.GetComponent<RestorableObject>();
                    if(restorableObject != null)
                    {
                        playerStateController.playerInventory.DisplayResorableObject(restorableObject);
                    }
                    break;
                case techResourceLayer:
                    CollectableGameObject techResource = 
                        playerStateController.currentResource.gameObject.GetComponent<CollectableGameObject>();
                    // The income event for one draft and the single tech coin follow only when
                    // CollectingTechResource returns true.
                    if(techResource.CollectingTechResource())
                    {
                        Inventory.SendItemEvent(new EventItemInfo{type = ItemEventType.income.ToString(), 
                        itemType = ItemType.collectible.ToString(), itemName = "draft", 
                        detail1 = ItemDetail1.source.ToString(), objectName = techResource.name, count = 1});
                        playerStateController.playerManager.ChangeTechCoin(1, true);
                    }
                    break;
                case playerChestLayer:
                    playerStateController.playerManager.playerInventory.DisplayPlayerChest();
                    break;
                case speakingObjectLayer:
                    SpeakingObject speakingObject = playerStateController.currentResource.gameObject.GetComponent<SpeakingObject>();
                    speakingObject.InteractWithObject();
                    break;
                // The remaining cases open screens; workbench, repair and ship-chest targets first
                // store the chosen object in shared managers or storage assets, so the opened
                // screen can read it.
                case playerBodyLayer:
                    playerStateController.GetComponent<Inventory>().ICSO.interfaceController.ShowPlayerLoot();
                    break;
                case workbenchLayer:
                    workbenchManager.currentWorkbench = playerStateController.currentResource.GetComponent<Workbench>();
                    playerStateController.GetComponent<Inventory>().ICSO.interfaceController.ShowWorkbench();
                    break;
                case repairLayer:
                    stuffStorageSO.SetCurrentCellManager(
                        playerStateController.currentResource.GetComponentInParent<ShipCellManager>());
                    interfaceControllerSO.interfaceController.ShowRepairObject();
                    break;
                // The cell manager comes from a parent of the chest, while the chest itself comes
                // from the ShipChestManager on the target.
                case shipChestLayer:
                    stuffStorageSO.SetCurrentCellManager(
                        playerStateController.currentResource.GetComponentInParent<ShipCellManager>());
                    chestsStorageSO.SetCurrentChest(
                        playerStateController.currentResource.GetComponent<ShipChestManager>().oneChest);
                    playerStateController.playerManager.playerInventory.DisplayShipChest();
                    break;
                default:
                    break;
            }
        }
        // The four checks end collecting when there is no target any more, the target is gone,
        // the instrument changed, or the object was moved to the Default layer.
        if (playerStateController.currentResource == null ||
            !playerStateController.currentResource.gameObject.activeInHierarchy || //When Resource is destroyed
            startInstrumentType != playerStateController.playerStatsSO.instrumentType ||
            //When Instrument type changed from Hand to something other or vice versa
            playerStateController.currentResource.gameObject.layer == 0) //When current Object reference is dropped
        {
            // Clears the target in both the controller and the detector and turns the scanner back
            // on, so a new target can be found.
            playerStateController.animatorController.PlayerCollectDisable();
            playerStateController.inCollect = false;
            playerStateController.stateEnum = PlayerStateEnum.Deffault;
            playerStateController.currentResource = null;
            playerStateController.resourceDetector.currentResource = null;
            playerStateController.resourceDetector.scannerIsInactive = false;
            playerStateController.playerInventory.OnEndCollect();
        }
    }

    /// <summary>
    /// Ends a single stroke; the collect animation keeps running while the button is held or auto
    /// mode is on, so gathering continues.
    /// </summary>
    public void EndTakeResource()
    {
        playerStateController.inCollect = false;
        playerStateController.stateEnum = PlayerStateEnum.Deffault;
        if(!playerStateController.collectButtonPressed.value && !playerStateController.isAutoMode)
        {
            playerStateController.animatorController.PlayerCollectDisable();
        }
        playerStateController.resourceDetector.scannerIsInactive = false;
    }


    public void PlaySoundWalk()
    {
        playerSoundManager.Runnig();        
    }


    /// <summary>
    /// An argument of 0 emits at the right foot and any other value at the left. The rotation takes
    /// the character's yaw, so each print follows its heading.
    /// </summary>
    public void EmitFootPritn(int leftFoot)
    {        
        emitParams.rotation3D = new Vector3(90, transform.rotation.eulerAngles.y, 0);
        if (leftFoot == 0)
        {            
            emitParams.position = rightFootParticle.transform.position;
            rightFootParticle.Emit(emitParams, 1);
        }
        else
        {
            emitParams.position = leftFootParticle.transform.position;
            leftFootParticle.Emit(emitParams, 1);
        }
    }

    public void PlaySoundCollecting()
    {
                
    }   
    
    public void PlaySoundAxeCollecting()
    {
        playerSoundManager.WoodCutting();        
    }

    public void PlaySoundPickaxeCollecting()
    {
        playerSoundManager.Mining();        
    }

    public void PlaySoundHoeCollecting()
    {
        playerSoundManager.Agriculture();        
    }

    public void PlaySoundPrepareBow()
    {
        playerSoundManager.PrepareBow();
    }
    public void PlaySoundFreeArrow()
    {
        playerSoundManager.ArrowShot();
    }

    public void PlaySoundHandAttack()
    {
        playerSoundManager.HandAttack();
    }

    /// <summary>
    /// The sound is chosen by the name of the item in the first equipment slot of type Weapon.
    /// </summary>
    public void PlayerAttackSound()
    {
        playerSoundManager.PlayWeaponAttack(
        playerStateController.playerInventory.EquipmentSlots.Find(item => item.SlotType == InventorySlotType.Weapon).ItemName);
    }

    public void ShowDeathScreen()
    {

    }

    /// <summary>
    /// The position and the static particle type are written before the event is raised, so
    /// whatever handles it reads the values for this shot.
    /// </summary>
    public void PlayerShotPistol()
    {
        gunPosition.value = pistol.position;
        ParticlesManager.conreteParticleType = ParticleType.PlayerPistolShot;
        shotParticleEvent.Raise();
    }
    public void PlayerShotRifle()
    {
        gunPosition.value = rifle.position;
        ParticlesManager.conreteParticleType = ParticleType.PlayerRifleShot;
        shotParticleEvent.Raise();
    }

    /// <summary>
    /// Each Show and Hide pair switches emission of one weapon trail on or off.
    /// </summary>
    public void TrailSwordShow()
    {
        swordAxeTrail.Emit = true;
    }
    public void TrailSwordHide()
    {
        swordAxeTrail.Emit = false;
    }
    public void TrailPickaxeShow()
    {
        pickaxeTrail.Emit = true;
    }
    public void TrailPickaxeHide()
    {
        pickaxeTrail.Emit = false;
    }
    public void TrailHoeShow()
    {
        hoeTrail.Emit = true;
    }
    public void TrailHoeHide()
    {
        hoeTrail.Emit = false;
    }

    public void TrailSpearShow()
    {
        spearTrail.Emit = true;
    }

    public void TrailSpearHide()
    {
        spearTrail.Emit = false;
    }

    public void TrailHandRightShow()
    {
        handRightTrail.Emit = true;
    }

    public void TrailHandRightHide()
    {
        handRightTrail.Emit = false;
    }

    public void TrailHandLeftShow()
    {
        handLeftTrail.Emit = true;
    }

    public void TrailHandLeftHide()
    {
        handLeftTrail.Emit = false;
    }

    /// <summary>
    /// Stops all six trails, then clears the segments already drawn by the sword and axe trail
    /// only.
    /// </summary>
    public void TrailAllHide()
    {
        TrailHandLeftHide();
        TrailHandRightHide();
        TrailSpearHide();
        TrailHoeHide();
        TrailPickaxeHide();
        TrailSwordHide();
        swordAxeTrail.Clear();
    }
}
