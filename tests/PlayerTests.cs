/*
 * Drives the player through its gameplay paths in a scene built in code: damage and healing,
 * hunger, thirst and power, experience and levels, coins, walking, attacking, gathering, auto
 * mode, respawning resources, highlights, quick slots, reward chests and floating numbers. The
 * constructor builds the shared assets (stats, item and loot storage, resource list, scenes
 * manager and a notice list wired to the notification event), and Dispose removes the two
 * animation-event handlers and restores the static player base. Each test assembles the player and
 * the objects around it with the Make helpers below, most of them built inactive, wired and then
 * activated. The tests then run frames, fire animation events directly and read back stats,
 * components and PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using LootNamespace;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.U2D;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The player: stats (damage, survival meters, level, currencies), the state machine that moves,
/// attacks and gathers, auto mode, resource respawn, highlights, the quick slot, the reward chests
/// and the effects that follow the player's events.
/// </summary>
public class PlayerTests : GameTest
{
    /// <summary>
    /// Resources, the player and enemies sit on separate layers, and the resource and enemy
    /// detectors' masks are built from these, so each detector sees only its own kind.
    /// </summary>
    const int resourceLayer = 8;
    const int playerLayer = 9;
    const int enemyLayer = 10;
    /// <summary>
    /// Item IDs the tests put into inventories and loot, and compare slot IDs against.
    /// </summary>
    const int woodId = 1;
    const int stoneAxeId = 3;
    const int spearId = 6;
    const int berriesId = 9;

    /// <summary>
    /// Shared by every object the helpers build, so a change made through it shows in the player
    /// and in the overlay, particles and floating numbers of the same test.
    /// </summary>
    readonly PlayerStatsSO statsSO;
    readonly ItemsStorage itemsStorage;
    /// <summary>
    /// Holds two fixed loots: a tree drops two wood and a bush drops one portion of berries; the
    /// other loot lists are left empty.
    /// </summary>
    readonly LootStorage lootStorage;
    readonly ResourcesList resourcesList;
    readonly ScenesManager scenesManager;
    readonly NotificationEvent notifications;
    /// <summary>
    /// The list that NotificationSystem fills; Notices reads the shown icons from it.
    /// </summary>
    readonly Transform notices;
    // Inactive, so what it holds plays the part of the prefab assets.
    readonly GameObject prefabs;
    /// <summary>
    /// Kept as fields so that Dispose can remove exactly these handlers.
    /// </summary>
    readonly EventHandler noResource = (sender, args) => { };
    readonly EventHandler noEnemy = (sender, args) => { };
    /// <summary>
    /// Read at construction, before any test changes the static base, and put back in Dispose.
    /// </summary>
    readonly PlayerBase savedBase = PlayerStats.playerBase;

    public PlayerTests()
    {
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        statsSO = ScriptableObject.CreateInstance<PlayerStatsSO>();
        // A static reference, set here before any player exists.
        LocReporter.playerStatsSO = statsSO;
        itemsStorage = LoadItems();
        lootStorage = ScriptableObject.CreateInstance<LootStorage>();
        lootStorage.itemsLists = new List<Loot>();
        lootStorage.items = new List<AllDrop>();
        lootStorage.itemsCollections = new List<ObjectLoot>
        {
            MakeLoot("tree", woodId, 2),
            MakeLoot("bush", berriesId, 1)
        };
        resourcesList = ScriptableObject.CreateInstance<ResourcesList>();
        resourcesList.resourceItems = new List<ResourceItem>();
        scenesManager = ScriptableObject.CreateInstance<ScenesManager>();
        // The home and current scenes are both the scene the test runs in, with no other game or
        // event scenes listed.
        scenesManager.homeScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        scenesManager.currentScene = scenesManager.homeScene;
        scenesManager.gameScenes = new List<string>();
        scenesManager.iventScene = new List<string>();
        notifications = ScriptableObject.CreateInstance<NotificationEvent>();
        notices = MakeNotices();
        // The animation events raise these without a check; the scene always has listeners.
        PlayerAnimationsEvents.noResourceEvent += noResource;
        PlayerAnimationsEvents.noEnemyEvent += noEnemy;
    }

    public override void Dispose()
    {
        PlayerAnimationsEvents.noResourceEvent -= noResource;
        PlayerAnimationsEvents.noEnemyEvent -= noEnemy;
        // Restores the static player base, so the armour set by one test doesn't carry over into
        // others.
        PlayerStats.playerBase = savedBase;
        base.Dispose();
    }

    // ---- jobs ----

    [Fact]
    public void ArmourReducesAHitHealingStopsAtTheMaximumAndAtZeroThePlayerDiesAndDropsItsBelongings()
    {
        // A base armour of 3 and 6 more make 9.
        PlayerStats.playerBase = new PlayerBase { playerArmor = 3 };
        PlayerManager player = MakePlayer(Vector3.zero);
        player.playerInventory.AddItemToInventoryByID(woodId);
        statsSO.ChangeArmor(6);
        // Each Listen counter is compared with how many times its event has fired so far.
        Func<int> hurt = Listen(player.damageEventDec);
        Func<int> healed = Listen(player.damageEventAdd);
        Func<int> died = Listen(player.playerDeath);
        List<string> numbers = new List<string>();
        // The damage and heal events carry the shown number as their message; the prefixes keep
        // the two kinds apart in one list.
        player.dmgEvent += (sender, args) => numbers.Add("-" + ((TextEmitEventArgs)args).message);
        player.healEvent += (sender, args) => numbers.Add("+" + ((TextEmitEventArgs)args).message);

        statsSO.TakeDamage(10, "Crab");
        // The hit arrives as 7, so the health drops from the maximum 100 to 93.
        Assert.Equal(93, player.currentPlayerStats.playerCurrentHP);
        // A negative change heals: 93 plus 20 would be 113, so the health stops at 100.
        statsSO.CahngeHP(-20, "berries");
        Assert.Equal(100, player.currentPlayerStats.playerCurrentHP);
        statsSO.TakeDamage(500, "Crab");

        // The heal number shows the 20 asked for, not the 7 actually restored; the killing hit
        // shows 497.
        Assert.Equal(new[] { "-7", "+20", "-497" }, numbers);
        // Two hurt events, one heal and a single death for the killing blow.
        Assert.Equal((2, 1, 1), (hurt(), healed(), died()));
        Assert.Equal(0, player.currentPlayerStats.playerCurrentHP);
        Assert.True(player.currentPlayerStats.isDie);
        Assert.Equal(1, player.currentPlayerStats.playerDieCount);
        // The killer is the source named in the last damage call.
        Assert.Equal("Crab", player.killer);
        Assert.True(statsSO.IsPlayerDie());
        // The belongings leave the inventory and lie where the player fell.
        Assert.All(player.playerInventory.inventorySlots, s => Assert.Equal(InventorySlot.noItemId, s.ItemID));
        Assert.True(player.playerInventory.playerLoot.HaveItems());
        Assert.True(player.GetComponentInChildren<Animator>().GetBool("Die"));
    }

    [Fact]
    public void EatingAndDrinkingRaiseSatietyAndThirstUpToTheirMaximumsAndPowerStaysInItsRange()
    {
        PlayerManager player = MakePlayer(Vector3.zero);
        PlayerStats stats = player.currentPlayerStats;
        stats.playerCurrentSatiety = 40;
        stats.playerCurrentThirst = 95;
        Func<int> fed = Listen(player.satietyEventAdd);
        Func<int> hungry = Listen(player.satietyEventDec);

        // Here a negative amount feeds: satiety goes from 40 to 70, and thirst from 95 would pass
        // 100 and stops there.
        statsSO.ChangeSatiety(-30);
        statsSO.ChangeThirst(-30);
        // A positive amount lowers satiety again, 70 to 65, and fires the decrease event once.
        statsSO.ChangeSatiety(5);
        // Power ends at 0 after this call and at 100 after the later one of -500, the two ends of
        // its range.
        statsSO.ChangePower(150);

        Assert.Equal(65, stats.playerCurrentSatiety);
        Assert.Equal(100, stats.playerCurrentThirst);
        Assert.Equal(0, stats.playerCurrentPower);
        Assert.Equal((1, 1), (fed(), hungry()));
        statsSO.ChangePower(-500);
        Assert.Equal(100, stats.playerCurrentPower);
        // Drinking was the last sound played.
        Assert.Equal("drink", player.GetComponent<AudioSource>().clip.name);
    }

    [Fact]
    public void ExperiencePastTheThresholdRaisesTheLevelWithItsNotificationAndEvent()
    {
        PlayerManager player = MakePlayer(Vector3.zero);
        Func<int> levels = Listen(player.levelEvent);

        // 150 is short of the first threshold, so the level stays 1.
        statsSO.ChangeExp(150);
        Assert.Equal(1, player.currentPlayerStats.playerCurrentLevel);
        // The total of 250 passes the threshold once, and the 50 beyond it is kept in the new
        // level.
        statsSO.ChangeExp(100);

        // The first threshold is the base 200; the next is 1.2 times that.
        Assert.Equal(2, player.currentPlayerStats.playerCurrentLevel);
        Assert.Equal(50, player.currentPlayerStats.playerCurrentExperience);
        Assert.Equal(240, player.currentPlayerStats.playerNextLevelExperience);
        Assert.Equal(1, levels());
        // Exactly one notice, identified by the icon named after its NotificationSystem field.
        Assert.Equal(new[] { "newLevelSprite" }, Notices());
        // The level-up also sets the particle kind through a static field.
        Assert.Equal(ParticleType.PlayerLvlUp, ParticlesManager.conreteParticleType);
    }

    [Fact]
    public void GoldTechAndKeyCoinsChangeAndRaiseTheirEvents()
    {
        PlayerManager player = MakePlayer(Vector3.zero);
        Func<int> gold = Listen(player.goldCoinEvent);
        Func<int> tech = Listen(player.techCoinEvent);
        Func<int> keys = Listen(player.keyCoinEvent);

        statsSO.ChangeGoldCoin(25);
        // The test expects the collected tech count to end at 2, the amount of this flagged call,
        // after the unflagged -1 below; the tech event fires for both calls.
        player.ChangeTechCoin(2, true);
        statsSO.ChangeTechCoin(-1);
        statsSO.ChangeKeyCoin(-5);

        PlayerStats stats = player.currentPlayerStats;
        Assert.Equal((75, 6, 0, 2), (stats.goldCoin, stats.techCoin, stats.keyCoin, stats.collectedTechCoin));
        Assert.Equal((1, 2, 1), (gold(), tech(), keys()));
    }

    [Fact]
    public void TheJoystickMovesThePlayerAndWalkingToATargetStopsThereReadyToCollect()
    {
        PlayerManager player = MakePlayer(Vector3.zero);
        PlayerConroller controller = player.GetComponent<PlayerConroller>();
        NavMeshAgent agent = player.GetComponent<NavMeshAgent>();

        controller.horizontalValue = 1;
        Engine.RunFrames(30);
        // Speed 1 times the movement multiplier 4, for one second.
        Assert.InRange(player.transform.position.x, 3.5f, 4.1f);
        Assert.Equal(0f, player.transform.position.z, 3);
        // The animator speed follows the movement, above 3.9 while walking at about 4.
        Assert.True(player.GetComponentInChildren<Animator>().GetFloat("Speed") > 3.9f);
        controller.horizontalValue = 0;
        // Two frames to settle after release, then the position must hold still for ten more.
        Engine.RunFrames(2);
        Vector3 stopped = player.transform.position;
        Engine.RunFrames(10);
        Assert.Equal(stopped, player.transform.position);
        Assert.Equal(0f, agent.velocity.magnitude);

        // Walks to a point as when a resource is targeted; the flag that allows collecting is set
        // on arrival.
        controller.MoveToTarget(new Vector3(4, 0, 5));
        Assert.True(Engine.RunUntil(() => controller.playerCanCollectResource, 100));
        // It stops within 0.55 of the point rather than exactly on it.
        Assert.True(Vector3.Distance(player.transform.position, new Vector3(4, 0, 5)) <= 0.55f);
        Assert.False(controller.playerHasDestinationToResource);
        // One more frame for the agent's velocity to reach zero.
        Engine.RunFrame();
        Assert.Equal(0f, agent.velocity.magnitude);
    }

    [Fact]
    public void TheAttackButtonWalksToTheEnemyAndItsHitsWearTheWeaponAndAKillCountsForQuests()
    {
        PlayerManager player = MakePlayer(Vector3.zero);
        // Equipping the spear fills the weapon slot that WeaponSlot reads.
        player.playerInventory.AddItemToEquipmentByID(spearId);
        InventorySlot weapon = WeaponSlot(player);
        MobHealth crab = MakeEnemy(new Vector3(6, 0, 0), 30);
        PlayerStateController state = player.GetComponent<PlayerStateController>();
        PlayerAnimationsEvents events = player.GetComponentInChildren<PlayerAnimationsEvents>();
        List<KillQuestEventArgs> kills = new List<KillQuestEventArgs>();
        events.OnEnemyDeadEvent += (sender, args) => kills.Add((KillQuestEventArgs)args);
        Animator animator = player.GetComponentInChildren<Animator>();

        // Holding the button is enough: the state machine finds the crab 6 away, walks up and
        // starts the attack within 200 frames.
        state.attackButtonPressed.value = true;
        Assert.True(Engine.RunUntil(() => animator.GetBool("Attack"), 200));
        Assert.Equal(PlayerStateEnum.Attack, state.stateEnum);
        Assert.Same(crab.transform, state.currentEnemy);
        // The spear reaches 2.5.
        Assert.InRange(Vector3.Distance(player.transform.position, crab.transform.position), 2f, 2.5f);
        // The attack animation type follows the weapon.
        Assert.Equal((int)AttackAnimation.Spear, animator.GetInteger("AttackType"));

        // The spear adds 10 to the base attack 7.
        events.MakeDamageToEnemy();
        // 30 - 17 = 13 after one hit.
        Assert.Equal(13, crab.currentHP);
        // One hit wears the spear to 48; the quick-slot test shows this as 0.96 of the bar, so the
        // maximum is 50 and each hit costs 2.
        Assert.Equal(48f, weapon.currentDurability);
        Assert.True(state.inAttack);
        // 13 - 17 goes below zero: the crab dies, the kill goes out as a quest event with its
        // type, and its 12 experience points go to the player.
        events.MakeDamageToEnemy();

        Assert.True(crab.enemyDead);
        Assert.Equal(EnemyType.Crab, Assert.Single(kills).enemyType);
        Assert.Equal(12, player.currentPlayerStats.playerCurrentExperience);
        // A kill ends the attack session and clears the target, so the state falls back to
        // default.
        Assert.Equal((PlayerStateEnum.Deffault, false), (state.stateEnum, state.inAttack));
        Assert.Null(state.currentEnemy);
        Assert.False(animator.GetBool("Attack"));

        // Hit events of the ending animation, after the button is let go, find no enemy.
        state.attackButtonPressed.value = false;
        events.SendMessage("MakeSuperDamageToEnemy");
        events.MakeDamageToEnemy();
        // An exception thrown by these late hit events would show up in the collected logs.
        Assert.DoesNotContain(logs, l => l.StartsWith("Exception"));
        Assert.Equal((PlayerStateEnum.Deffault, false), (state.stateEnum, state.inAttack));
    }

    [Fact]
    public void TheCollectButtonWalksToTheTreeTakesTheAxeAndTheSwingsFellItForLootAndExperience()
    {
        PlayerManager player = MakePlayer(Vector3.zero);
        // The axe goes into the bag, not the hand; collecting has to move it.
        player.playerInventory.AddItemToInventoryByID(stoneAxeId);
        // A tree on the z axis that takes either axe, falls after two swings and gives 15
        // experience and the tree loot of two wood.
        CollectableGameObject tree = MakeResource("Tree", new Vector3(0, 0, 5), InstrumentType.StoneAxe | InstrumentType.IronAxe, 2, 15, "tree");
        PlayerStateController state = player.GetComponent<PlayerStateController>();
        PlayerAnimationsEvents events = player.GetComponentInChildren<PlayerAnimationsEvents>();
        Animator animator = player.GetComponentInChildren<Animator>();

        state.collectButtonPressed.value = true;
        // The state machine walks to within 1 of the tree and raises Collect.
        Assert.True(Engine.RunUntil(() => animator.GetBool("Collect"), 200));
        Assert.True(Vector3.Distance(player.transform.position, tree.transform.position) < 1f);
        Assert.Same(tree.transform, state.currentResource);
        // The axe went from the bag into the hand for the job.
        Assert.Equal(stoneAxeId, WeaponSlot(player).ItemID);
        Assert.Equal(InstrumentType.StoneAxe, player.playerAnimationController.instrumentType);
        Assert.Equal((int)InstrumentType.StoneAxe, animator.GetInteger("InstrumentType"));

        // One swing as the animation fires it: start, hit and end; the hit takes one strength
        // point and wears the axe to 95.
        events.StartTakeResource();
        events.TakeResource();
        events.EndTakeResource();
        Assert.Equal(1, tree.strengthPoints);
        Assert.Equal(95f, WeaponSlot(player).currentDurability);
        // Between swings the session starts again by itself while the button stays pressed.
        Assert.True(Engine.RunUntil(() => state.inCollect, 100));
        events.StartTakeResource();
        events.TakeResource();
        events.EndTakeResource();

        // Wood may spread over several slots, so the count is summed.
        Assert.Equal(2, player.playerInventory.inventorySlots.Where(s => s.ItemID == woodId).Sum(s => s.CurrentCount));
        Assert.Equal(15, player.currentPlayerStats.playerCurrentExperience);
        // The session is over and the felled tree goes; a late hit event finds no resource.
        Assert.Null(state.currentResource);
        Assert.False(state.inCollect);
        events.TakeResource();
        Assert.False(animator.GetBool("Collect"));
        // The tree is switched off a frame or two after the last hit, not at once.
        Engine.RunFrames(2);
        Assert.False(tree.gameObject.activeSelf);

        // A log with no loot to drop goes all the same.
        CollectableGameObject log = MakeResource("Log", new Vector3(0, 0, 8), InstrumentType.StoneAxe, 1, 5, null);
        Assert.True(Engine.RunUntil(() => state.inCollect, 200));
        events.TakeResource();
        Engine.RunFrames(2);
        Assert.False(log.gameObject.activeSelf);
        // 15 from the tree plus 5 from the log.
        Assert.Equal(20, player.currentPlayerStats.playerCurrentExperience);
    }

    [Fact]
    public void InAutoModeThePlayerGathersTheListedResourcesOneAfterAnotherUntilItIsTurnedOff()
    {
        PlayerManager player = MakePlayer(Vector3.zero);
        // Two bushes on different axes, 20 and 40 away, each felled by one swing.
        CollectableGameObject near = MakeResource("Bush", new Vector3(20, 0, 0), InstrumentType.Hand, 1, 5, "bush");
        CollectableGameObject far = MakeResource("Bush", new Vector3(0, 0, 40), InstrumentType.Hand, 1, 5, "bush");
        // Two boulders, which need a pickaxe, block the rays from the player and from behind it.
        MakeResource("Boulder", new Vector3(10, 0, 0), InstrumentType.StonePickaxe, 3, 5, "tree");
        MakeResource("Boulder", new Vector3(10, 0, -5), InstrumentType.StonePickaxe, 3, 5, "tree");
        PlayerStateController state = player.GetComponent<PlayerStateController>();
        ResourceDetector detector = player.GetComponent<ResourceDetector>();
        PlayerAnimationsEvents events = player.GetComponentInChildren<PlayerAnimationsEvents>();
        Engine.RunFrame();

        state.AutoModeOn();
        // Both lie beyond the normal detection radius 6.
        Assert.True(Engine.RunUntil(() => state.inCollect, 400));
        // The nearer bush is taken first, and the boulders needing a pickaxe are passed over.
        Assert.Same(near.transform, state.currentResource);
        // Its single hit fells it, and auto mode then heads for the far bush.
        events.TakeResource();
        events.EndTakeResource();
        Assert.True(Engine.RunUntil(() => state.inCollect, 600));
        Assert.Same(far.transform, state.currentResource);
        Assert.False(near.gameObject.activeSelf);

        // Turned off mid-session: the swing under way still completes and gives its berries, and
        // 30 frames later the state is default with no collect animation.
        state.AutoModeOff();
        events.TakeResource();
        events.EndTakeResource();
        Engine.RunFrames(30);

        Assert.Equal(2, player.playerInventory.inventorySlots.Where(s => s.ItemID == berriesId).Sum(s => s.CurrentCount));
        Assert.False(state.isAutoMode);
        Assert.Equal(6f, detector.radius);
        Assert.False(player.GetComponentInChildren<Animator>().GetBool("Collect"));
        Assert.Equal(PlayerStateEnum.Deffault, state.stateEnum);
    }

    [Fact]
    public void AGatheredResourceStaysGoneAcrossAReloadAndComesBackWhenItsTimerHasRunOut()
    {
        // A tree with one strength point that respawns half a second after being gathered.
        RecoverableResource spot = MakeRecoverableTree(0.5f);
        CollectableGameObject tree = spot.resource.GetComponent<CollectableGameObject>();
        Engine.RunFrame();

        // Gathered directly, without a player.
        tree.CollectingResource();
        Engine.RunFrames(3);
        Assert.False(tree.gameObject.activeSelf);
        // A saved entry under the spot's private key marks the tree as gone.
        Assert.NotEqual(string.Empty, PlayerPrefs.GetString(SaveKey(spot), string.Empty));

        // The scene is left and entered again while the timer still runs.
        UnityEngine.Object.Destroy(spot.gameObject);
        Engine.RunFrame();
        // Rebuilt from scratch, so only the PlayerPrefs entry can keep the tree hidden.
        spot = MakeRecoverableTree(0.5f);
        tree = spot.resource.GetComponent<CollectableGameObject>();
        Engine.RunFrame();
        Assert.False(tree.gameObject.activeSelf);

        // Waits up to 3 seconds of real time for the half-second timer.
        Assert.True(RunRealTime(() => tree.gameObject.activeSelf, 3));
        // On return the strength is restored and the saved entry removed.
        Assert.Equal(1, tree.strengthPoints);
        Assert.Equal(string.Empty, PlayerPrefs.GetString(SaveKey(spot), string.Empty));
    }

    [Fact]
    public void TheLootLeftInAnOpenedBoxIsKeptAcrossAReload()
    {
        PlayerManager player = MakePlayer(Vector3.zero);
        // The tree's drop container is made visible, as a box whose loot is shown.
        RecoverableResource spot = MakeRecoverableTree(600, true);
        Engine.RunFrame();
        // Opening the box rolls its loot and shows it; nothing is taken.
        player.playerInventory.AddItems(spot.dropContainer);
        // The tree loot is two wood, summed across the slots.
        Assert.Equal(2, spot.dropContainer.loot.Where(s => s.ItemID == woodId).Sum(s => s.CurrentCount));

        UnityEngine.Object.Destroy(spot.gameObject);
        Engine.RunFrame();
        spot = MakeRecoverableTree(600, true);
        Engine.RunFrame();

        // The rebuilt spot restores the generated loot instead of rolling again.
        Assert.True(spot.dropContainer.isGenerated);
        Assert.Equal(2, spot.dropContainer.loot.Where(s => s.ItemID == woodId).Sum(s => s.CurrentCount));

        // A box placed without a scenes manager keeps it too.
        UnityEngine.Object.Destroy(spot.gameObject);
        Engine.RunFrame();
        spot = MakeRecoverableTree(600, true, false);
        Engine.RunFrame();
        Assert.True(spot.dropContainer.isGenerated);
    }

    [Fact]
    public void TheNearestResourceIsHighlightedWithItsToolOnTheCollectButtonAndTheEnemyWithItsHealth()
    {
        PlayerManager player = MakePlayer(Vector3.zero);
        // The stone, 3 away, is nearer than the tree at 5, so it is the one highlighted.
        CollectableGameObject stone = MakeResource("Stone", new Vector3(3, 0, 0), InstrumentType.StonePickaxe | InstrumentType.IronPickaxe, 3, 5, "tree");
        MakeResource("Tree", new Vector3(0, 0, 5), InstrumentType.StoneAxe, 3, 5, "tree");
        MobHealth crab = MakeEnemy(new Vector3(-4, 0, 0), 30);
        CollectButtonController button = MakeCollectButton(player);
        Engine.RunFrames(2);

        ResourceDetector detector = player.GetComponent<ResourceDetector>();
        Assert.Same(stone.transform, detector.currentResource);
        Transform highlight = UnityEngine.Object.FindObjectOfType<CircleMessGenerator>().transform;
        // The highlight sits at the resource moved by the detector's own offset.
        Assert.Equal(stone.transform.position + detector.offset, highlight.position);
        // The button shows the tool family the stone needs.
        Assert.Equal("pickaxe", button.icon.sprite.name);
        Assert.Equal(Color.white, button.icon.color);
        EnemyCanvasDisplayer enemyHighlight = UnityEngine.Object.FindObjectOfType<EnemyCanvasDisplayer>();
        Assert.Equal(crab.transform.position, enemyHighlight.transform.position);
        Assert.Equal("30/30", enemyHighlight.healthText.text);

        // Every resource is switched off at once so the detector has none left.
        UnityEngine.Object.FindObjectsOfType<CollectableGameObject>().ToList().ForEach(r => r.gameObject.SetActive(false));
        Engine.RunFrames(2);
        Assert.Null(detector.currentResource);
        Assert.False(highlight.gameObject.activeSelf);
        // With no resource the button falls back to the hand icon, faded to alpha 0.35.
        Assert.Equal("hand", button.icon.sprite.name);
        Assert.Equal(0.35f, button.icon.color.a, 3);
    }

    [Fact]
    public void TheQuickSlotsShowTheWeaponsWearAndUseHealEatsFromTheFoodSlot()
    {
        PlayerManager player = MakePlayer(Vector3.zero);
        player.playerInventory.AddItemToEquipmentByID(spearId);
        // The food slot is filled by hand with two berries.
        InventorySlot food = player.playerInventory.EquipmentSlots.First(s => s.SlotType == InventorySlotType.Food);
        food.ItemInfo = itemsStorage.Items.First(i => i.Id == berriesId);
        food.CurrentCount = 2;
        player.currentPlayerStats.playerCurrentSatiety = 50;
        DisplayWeapon weaponSlot = MakeQuickSlot(player, InventorySlotType.Weapon);
        DisplayWeapon foodSlot = MakeQuickSlot(player, InventorySlotType.Food);
        // One frame so the quick slots draw from the inventory.
        Engine.RunFrame();

        Assert.Equal("spear", weaponSlot.mainImage.sprite.name);
        Assert.True(weaponSlot.durability.gameObject.activeSelf);
        Assert.Equal(1f, weaponSlot.durability.fillAmount);
        // One attack wears the spear from 50 to 48, shown as 0.96 of the bar.
        player.playerInventory.OnAttack();
        Assert.Equal(0.96f, weaponSlot.durability.fillAmount, 3);
        Assert.Equal("2", foodSlot.countText.text);

        // Each use eats one berry; the first raises satiety from 50 to 60.
        foodSlot.UseHeal();
        Assert.Equal(60, player.currentPlayerStats.playerCurrentSatiety);
        Assert.Equal("1", foodSlot.countText.text);
        // The second use empties the slot, and the default icon replaces the item image.
        foodSlot.UseHeal();
        Assert.Equal(InventorySlot.noItemId, food.ItemID);
        Assert.True(foodSlot.DefaultIcon.gameObject.activeSelf);
        Assert.False(foodSlot.mainImage.gameObject.activeSelf);

        // An empty weapon slot shows its default icon and no wear bar.
        player.playerInventory.UnequipItem(WeaponSlot(player));
        // The slot is cleared and ValuesChanged raised so that the quick slot redraws.
        WeaponSlot(player).ClearSlot();
        WeaponSlot(player).ValuesChanged();
        Assert.True(weaponSlot.DefaultIcon.gameObject.activeSelf);
        Assert.False(weaponSlot.durability.gameObject.activeSelf);

        // A quick slot gone with its scene no longer redraws for the slot.
        UnityEngine.Object.Destroy(weaponSlot.gameObject);
        Engine.RunFrame();
        player.playerInventory.AddItemToEquipmentByID(spearId);
        player.playerInventory.OnAttack();
        // The sprite may be null here, hence the null-conditional.
        Assert.NotEqual("spear", weaponSlot.mainImage.sprite?.name);
    }

    [Fact]
    public void TheBloodOverlayParticlesAndMiniTutorialHintsFollowThePlayersEvents()
    {
        // Counters backed by a fresh PlayerPrefs storage; passing them to MakePlayer also adds the
        // mini tutorial.
        PlayerActionsCounters counters = ScriptableObject.CreateInstance<PlayerActionsCounters>();
        counters.prefsStorageSO = ScriptableObject.CreateInstance<PlayerPrefsStorage>();
        counters.prefsStorageSO.Create();
        PlayerManager player = MakePlayer(Vector3.zero, counters);
        BllodController blood = MakeBloodOverlay();
        ParticlesManager particles = MakeParticles();
        ResourceDetector detector = player.GetComponent<ResourceDetector>();
        List<string> hints = new List<string>();
        EventHandler on = (sender, args) => hints.Add("on");
        EventHandler off = (sender, args) => hints.Add("off");
        MiniTutorial.activateResourceAlarm += on;
        MiniTutorial.deactivateResourceAlarm += off;
        MiniTutorialUI hint = new GameObject("Hints").AddComponent<MiniTutorialUI>();
        hint.resourceButton = new GameObject("Take").transform;
        hint.enemyButton = new GameObject("Attack").transform;
        try
        {
            // The overlay shows the share of health lost.
            statsSO.TakeDamage(30, "Crab");
            // 30 of the 100 health lost gives an overlay alpha of about 0.3, reached within 10
            // frames, after which the overlay hides within 30.
            blood.ShowBloodDisplay();
            Engine.RunFrame();
            Assert.True(blood.bloodDisplay.gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => blood.image.color.a > 0.29f, 10));
            Assert.True(Engine.RunUntil(() => !blood.bloodDisplay.gameObject.activeSelf, 30));

            // 200 experience reaches level 2, which sets the level-up kind that the manager plays.
            statsSO.ChangeExp(200);
            particles.PlayParticle();
            // Both the LvlUp prefab and its LvlUp2 child must be playing.
            Assert.All(particles.GetComponentsInChildren<ParticleSystem>().Where(p => p.name.StartsWith("LvlUp")), p => Assert.True(p.isPlaying));

            // The hint shows for a detected resource while at most one has been gathered.
            for (int i = 0; i < 3; i++)
            {
                hints.Clear();
                // A new tree each round, 2 away, so that the detector picks it up.
                CollectableGameObject tree = MakeResource("Tree", new Vector3(2, 0, 0), InstrumentType.Hand, 1, 0, "tree");
                Assert.True(Engine.RunUntil(() => detector.currentResource == tree.transform, 10));
                // The tutorial's collect number is 1: rounds 0 and 1 raise the hint, and round 2,
                // after two gathers, does not.
                Assert.Equal(i < 2, hints.Contains("on"));
                if (i == 0)
                {
                    // Its button pulses, and again after the hints were off mid-pulse.
                    Engine.RunFrames(5);
                    // Switched off and on mid-pulse; the pulse must still come back to its minimum
                    // scale.
                    hint.gameObject.SetActive(false);
                    hint.gameObject.SetActive(true);
                    Assert.True(Engine.RunUntil(() => hint.resourceButton.localScale.x == hint.scaleMultiplierMin, 60));
                }
                // The target is set directly and the hit event fired, which gathers the tree and
                // turns the hint off.
                player.GetComponent<PlayerStateController>().currentResource = tree.transform;
                player.GetComponentInChildren<PlayerAnimationsEvents>().TakeResource();
                Assert.Equal("off", hints.Last());
                // Frames for the gathered tree to go before the next round.
                Engine.RunFrames(3);
            }
        }
        finally
        {
            // The tutorial events are static, so the handlers must come off even when an assertion
            // fails.
            MiniTutorial.activateResourceAlarm -= on;
            MiniTutorial.deactivateResourceAlarm -= off;
            hint.gameObject.SetActive(false);
        }
        // Each gather is counted and written to PlayerPrefs under the counters' key.
        Assert.Equal(3, counters.resourceCollected);
        Assert.Equal(3, PlayerPrefs.GetInt(counters.resourceCollectedString));
    }

    // ---- rules and branches ----

    [Fact]
    public void WithoutTheRightToolTheCollectButtonOnlyTellsThePlayer()
    {
        PlayerManager player = MakePlayer(Vector3.zero);
        // A tree 3 away that only an axe can fell, with no axe given to the player.
        MakeResource("Tree", new Vector3(0, 0, 3), InstrumentType.StoneAxe | InstrumentType.IronAxe, 2, 15, "tree");
        PlayerStateController state = player.GetComponent<PlayerStateController>();
        Engine.RunFrames(2);

        state.collectButtonPressed.value = true;
        Engine.RunFrames(10);

        // The only result is the notice with the missing-tool icon; the player neither moves nor
        // changes state.
        Assert.Equal(new[] { "notInstrumentSprite" }, Notices());
        Assert.Equal(PlayerStateEnum.Deffault, state.stateEnum);
        Assert.Equal(Vector3.zero, player.transform.position);
    }

    [Fact]
    public void TheJoystickCancelsGatheringAndADeadPlayerNeitherMovesNorActs()
    {
        PlayerManager player = MakePlayer(Vector3.zero);
        // A bush that takes three swings, so gathering is still going on when the joystick moves.
        MakeResource("Bush", new Vector3(0, 0, 5), InstrumentType.Hand, 3, 0, "bush");
        PlayerStateController state = player.GetComponent<PlayerStateController>();
        PlayerConroller controller = player.GetComponent<PlayerConroller>();
        state.collectButtonPressed.value = true;
        Engine.RunFrames(5);
        Assert.Equal(PlayerStateEnum.Collect, state.stateEnum);

        state.collectButtonPressed.value = false;
        // Pulling back on the joystick drops the gathering and walks away from the bush at z 5.
        controller.verticalValue = -1;
        Engine.RunFrames(5);
        Assert.Equal(PlayerStateEnum.Deffault, state.stateEnum);
        Assert.True(player.transform.position.z < 0.5f);

        // A hit of 1000 kills; afterwards the button must neither move the player nor change the
        // state.
        statsSO.TakeDamage(1000, "Crab");
        Vector3 fallen = player.transform.position;
        state.collectButtonPressed.value = true;
        Engine.RunFrames(10);
        Assert.Equal(fallen, player.transform.position);
        Assert.Equal(PlayerStateEnum.Deffault, state.stateEnum);
    }

    [Fact]
    public void WhenAttackedInAutoModeThePlayerStrikesTheEnemyBackWithoutTheButton()
    {
        PlayerManager player = MakePlayer(Vector3.zero);
        // A crab 1.5 away, within reach, with 30 health.
        MobHealth crab = MakeEnemy(new Vector3(1.5f, 0, 0), 30);
        PlayerStateController state = player.GetComponent<PlayerStateController>();
        Animator animator = player.GetComponentInChildren<Animator>();
        Engine.RunFrame();
        state.AutoModeOn();
        Engine.RunFrames(5);
        // Auto mode alone doesn't attack an enemy that hasn't struck.
        Assert.False(animator.GetBool("Attack"));

        // Being attacked is what starts the counterstrike.
        state.PlayerAttacked();
        Assert.True(Engine.RunUntil(() => animator.GetBool("Attack"), 30));
        Assert.Same(crab.transform, state.currentEnemy);
        player.GetComponentInChildren<PlayerAnimationsEvents>().MakeDamageToEnemy();
        // With no weapon the hit is the base attack 7: 30 - 7 = 23.
        Assert.Equal(23, crab.currentHP);
        Assert.True(state.inAttack);
    }

    [Fact]
    public void TheHighlightStaysOnTheCurrentResourceUnlessAnotherIsClearlyNearer()
    {
        PlayerManager player = MakePlayer(Vector3.zero);
        CollectableGameObject first = MakeResource("Bush", new Vector3(5, 0, 0), InstrumentType.Hand, 1, 0, "bush");
        CollectableGameObject second = MakeResource("Bush", new Vector3(0, 0, 3), InstrumentType.Hand, 1, 0, "bush");
        ResourceDetector detector = player.GetComponent<ResourceDetector>();
        Engine.RunFrames(2);
        // The bush 3 away wins over the one at 5.
        Assert.Same(second.transform, detector.currentResource);

        // Now 3.4 away against the current 3: not near enough to take the highlight.
        first.transform.position = new Vector3(3.4f, 0, 0);
        Engine.RunFrames(2);
        Assert.Same(second.transform, detector.currentResource);
        // At 2 against 3 it is clearly nearer and takes the highlight.
        first.transform.position = new Vector3(2f, 0, 0);
        Engine.RunFrames(2);
        Assert.Same(first.transform, detector.currentResource);
    }

    [Fact]
    public void RewardChestsLoadFromTheDownloadedSaveAndCountAsTheyAreAddedAndOpened()
    {
        // A stored save with two chests of reward 1 and one of reward 7, while MakeRewards'
        // storage knows only rewards 1 and 2.
        PlayerPrefs.SetString("PlayerRewards", "{\"googleID\":\"g\",\"allChestDatas\":[{\"count\":2,\"rewardId\":1},{\"count\":1,\"rewardId\":7}]}");
        PlayerRewards rewards = MakeRewards();
        ChestCountDisplayer badge = MakeChestBadge();

        // The unknown reward 7 is dropped.
        Assert.Equal("2", badge.countText.text);
        // Each add raises the count of reward 2 and the badge total: 2 + 2 = 4.
        rewards.AddReward(2);
        rewards.AddReward(2);
        Assert.Equal("4", badge.countText.text);
        // Each removal takes one chest, so two removals drop reward 1 altogether.
        rewards.RemoveReward(rewards.rewards.First(r => r.reward.id == 1));
        rewards.RemoveReward(rewards.rewards.First(r => r.reward.id == 1));
        Assert.Equal(new[] { (2, 2) }, rewards.rewards.Select(r => (r.reward.id, r.count)));
        Assert.Equal("2", badge.countText.text);
        // Removing the last two hides the badge and saves an empty list.
        rewards.RemoveReward(rewards.rewards[0]);
        rewards.RemoveReward(rewards.rewards[0]);
        Assert.False(badge.gameObject.activeSelf);
        Assert.Empty(JsonUtility.FromJson<AllChestData>(PlayerPrefs.GetString("PlayerRewards")).allChestDatas);
    }

    [Fact]
    public void TheUploaderSendsTheRewardChestsToTheServerAndTheirDownloadGivesThemBack()
    {
        // The static address and ID are saved here and put back in finally.
        string webAddress = GameManager.webAddress;
        string currentID = GameManager.currentID;
        GameManager.webAddress = TestServer.BaseUrl;
        // A fresh ID per run keeps this upload apart from any other on the shared test server.
        GameManager.currentID = "rewards-" + Guid.NewGuid().ToString("N");
        try
        {
            PlayerRewards rewards = MakeRewards();
            rewards.AddReward(2);
            rewards.AddReward(2);
            rewards.AddReward(1);
            GameUploader uploader = new GameObject("GameManager").AddComponent<GameUploader>();
            // The upload is a coroutine, so frames must run for it to progress.
            uploader.StartCoroutine(uploader.UploadPlayerRewards());
            string saved = null;
            // Polls the server in real time, for up to 10 seconds, until the entry for this ID
            // appears.
            Assert.True(RunRealTime(() => (saved = TestServer.Shared.Get("player-rewards?localID=" + GameManager.currentID)) != null, 10));

            AllChestData sent = JsonUtility.FromJson<AllChestData>(saved);
            Assert.Equal(GameManager.currentID, sent.googleID);
            // The entries keep the order in which the rewards were first added.
            Assert.Equal(new[] { (2, 2), (1, 1) }, sent.allChestDatas.Select(c => (c.rewardId, c.count)));
            // As GameDownloader keeps it for the player of the next scene.
            UnityEngine.Object.Destroy(rewards.gameObject);
            Engine.RunFrame();
            // The downloaded JSON replaces the local save, and a new PlayerRewards must load the
            // same chests from it.
            PlayerPrefs.DeleteKey("PlayerRewards");
            PlayerPrefs.SetString("PlayerRewards", saved);
            Assert.Equal(new[] { (2, 2), (1, 1) }, MakeRewards().rewards.Select(r => (r.reward.id, r.count)));
        }
        finally
        {
            GameManager.webAddress = webAddress;
            GameManager.currentID = currentID;
        }
    }

    [Fact]
    public void DamageAndHealNumbersFloatOverThePlayerAndDealtDamageOverTheEnemy()
    {
        PlayerManager player = MakePlayer(Vector3.zero);
        MobHealth crab = MakeEnemy(new Vector3(1, 0, 0), 30);
        DamageTextEmmiter emitter = MakeDamageText();
        Engine.RunFrame();
        PlayerStateController state = player.GetComponent<PlayerStateController>();
        // Pressing attack and setting the target directly lets the hit event reach the crab
        // without any walking.
        state.attackButtonPressed.value = true;
        state.currentEnemy = crab.transform;

        // Damage taken, healing and damage dealt appear as three numbers in this order.
        statsSO.TakeDamage(12, "Crab");
        statsSO.CahngeHP(-5, "berries");
        player.GetComponentInChildren<PlayerAnimationsEvents>().MakeDamageToEnemy();

        List<Text> texts = emitter.GetComponentsInChildren<Text>().ToList();
        // Damage taken shows red with a minus, healing green with a plus, dealt damage white with
        // no sign.
        Assert.Equal(new[] { "-12", "+5", "7" }, texts.Select(t => t.text));
        Assert.Equal(new[] { Color.red, Color.green, Color.white }, texts.Select(t => t.color));
        // Each number starts over its sender and rises.
        Assert.True(Vector3.Distance(player.transform.position + emitter.offset, texts[0].transform.position) < 0.1f);
        Assert.True(Vector3.Distance(crab.transform.position + emitter.offset, texts[2].transform.position) < 0.1f);
        // After 40 frames every number has gone.
        Engine.RunFrames(40);
        Assert.Empty(emitter.GetComponentsInChildren<Text>());
    }

    // ---- the player prefab and the scene around it ----

    PlayerManager MakePlayer(Vector3 position, PlayerActionsCounters counters = null)
    {
        // Kept inactive while components are added and wired, so their Awake and OnEnable run only
        // at SetActive(true), with every field already set.
        GameObject go = new GameObject("Player");
        go.SetActive(false);
        go.tag = "Player";
        go.layer = playerLayer;
        go.transform.position = position;
        // The male model holds the animator and animation events, with Hair and Default_Pants
        // under it; the female model is an empty sibling.
        GameObject man = new GameObject("Man");
        man.transform.SetParent(go.transform);
        new GameObject("Hair").transform.SetParent(man.transform);
        new GameObject("Default_Pants").transform.SetParent(man.transform);
        man.AddComponent<Animator>();
        PlayerAnimationsEvents events = man.AddComponent<PlayerAnimationsEvents>();
        events.playerAttackEvent = ScriptableObject.CreateInstance<GameEvent>();
        events.playerPickUpEvent = ScriptableObject.CreateInstance<GameEvent>();
        GameObject woman = new GameObject("Woman");
        woman.transform.SetParent(go.transform);

        go.AddComponent<NavMeshAgent>();
        go.AddComponent<AudioSource>();
        PlayerManager manager = go.AddComponent<PlayerManager>();
        manager.currentPlayerStatsSO = statsSO;
        manager.manModel = man;
        manager.womanModel = woman;
        manager.notificationEvent = notifications;
        Events(manager);
        Inventory inventory = AddInventory(go, statsSO, itemsStorage, man.transform);
        inventory.scenesManager = scenesManager;
        inventory.notificationEvent = notifications;
        inventory.displayableBox = ScriptableObject.CreateInstance<BoxSO>();
        events.inventory = inventory;
        go.AddComponent<PlayerConroller>().playerPosition = ScriptableObject.CreateInstance<Vector3SO>();
        go.AddComponent<PlayerAnimationController>();
        PlayerSoundManager sounds = go.AddComponent<PlayerSoundManager>();
        sounds.eatSound = new List<AudioClip> { new AudioClip("eat") };
        sounds.drinkSound = new List<AudioClip> { new AudioClip("drink") };
        ResourceDetector resources = go.AddComponent<ResourceDetector>();
        resources.playerStatsSO = statsSO;
        resources.resourcesList = resourcesList;
        // The masks match the layers that MakeResource and MakeEnemy put objects on.
        resources.mask = 1 << resourceLayer;
        resources.notification = notifications;
        // Highlight prefabs sit under the inactive prefabs root and are set on private fields by
        // reflection.
        CircleMessGenerator highlight = MakePrefab<CircleMessGenerator>("Highlight");
        highlight.gameObject.AddComponent<Projector>();
        SetPrivate(resources, "highlightCanvasPrefab", highlight.gameObject);
        EnemyDetector enemies = go.AddComponent<EnemyDetector>();
        enemies.mask = 1 << enemyLayer;
        EnemyCanvasDisplayer enemyHighlight = MakePrefab<EnemyCanvasDisplayer>("EnemyHighlight");
        enemyHighlight.healthText = enemyHighlight.gameObject.AddComponent<Text>();
        SetPrivate(enemies, "highlightCanvasPrefab", enemyHighlight);
        PlayerStateController state = go.AddComponent<PlayerStateController>();
        state.playerStatsSO = statsSO;
        state.notificationEvent = notifications;
        state.attackButtonPressed = ScriptableObject.CreateInstance<BoolSO>();
        state.collectButtonPressed = ScriptableObject.CreateInstance<BoolSO>();
        // Each decision and action is a fresh asset for this player.
        state.attackDecision = ScriptableObject.CreateInstance<PlayerAttackDecision>();
        state.autoAttackDecision = ScriptableObject.CreateInstance<PlayerAutoAttackDecision>();
        state.attackAction = ScriptableObject.CreateInstance<PlayerAttackAction>();
        state.collectDecision = ScriptableObject.CreateInstance<CollectDecision>();
        state.collectAction = ScriptableObject.CreateInstance<CollectAction>();
        // Only the tutorial test passes counters; its hint rounds are checked against the collect
        // number of 1 set here.
        if (counters != null)
        {
            MiniTutorial tutorial = go.AddComponent<MiniTutorial>();
            tutorial.actionsCounters = counters;
            tutorial.collectNumber = 1;
        }
        go.SetActive(true);
        // As GameManager does once the player is placed.
        inventory.LoadInventoryData();
        inventory.LoadEquipmentData();
        return manager;
    }

    MobHealth MakeEnemy(Vector3 position, int health)
    {
        GameObject go = new GameObject("Crab");
        go.SetActive(false);
        // On the layer the enemy detector masks for.
        go.layer = enemyLayer;
        go.transform.position = position;
        go.AddComponent<SphereCollider>();
        go.AddComponent<NavMeshAgent>();
        GameObject model = new GameObject("Model");
        model.transform.SetParent(go.transform);
        model.AddComponent<Animator>();
        go.AddComponent<EnemyAnimationController>();
        MobHealth mob = go.AddComponent<MobHealth>();
        mob.enemyType = EnemyType.Crab;
        mob.maximumHP = health;
        // The 12 experience the attack test expects from a kill.
        mob.Expirience = 12;
        EnemyStateController enemyState = go.AddComponent<EnemyStateController>();
        enemyState.playerStatsSO = statsSO;
        // It stands still: the enemies' own tests play its part.
        enemyState.enabled = false;
        go.SetActive(true);
        return mob;
    }

    CollectableGameObject MakeResource(string name, Vector3 position, InstrumentType tool, int strength, int experience, string lootKey, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.layer = resourceLayer;
        if (parent != null)
        {
            go.transform.SetParent(parent);
        }
        go.transform.position = position;
        go.AddComponent<SphereCollider>();
        // A null lootKey leaves out the DropContainer, for resources that drop nothing.
        if (lootKey != null)
        {
            DropContainer drop = go.AddComponent<DropContainer>();
            drop.storage = itemsStorage;
            drop.lootStorage = lootStorage;
            drop.lootKey = lootKey;
        }
        CollectableGameObject collectable = go.AddComponent<CollectableGameObject>();
        // The tool is a flags value, so one resource can accept several tools.
        collectable.requireInstrumentType = tool;
        collectable.strengthPoints = strength;
        collectable.expPoint = experience;
        collectable.resourcesList = resourcesList;
        collectable.playerStatsSO = statsSO;
        collectable.notificationEvent = notifications;
        go.SetActive(true);
        return collectable;
    }

    RecoverableResource MakeRecoverableTree(float timer, bool visibleLoot = false, bool withScenes = true)
    {
        GameObject go = new GameObject("TreeSpot");
        go.SetActive(false);
        go.transform.position = new Vector3(10, 0, 10);
        // The tree is a child of the spot at the same place; a test destroys the spot and builds
        // it again to leave and re-enter the scene.
        CollectableGameObject tree = MakeResource("Tree", new Vector3(10, 0, 10), InstrumentType.Hand, 1, 0, "tree", go.transform);
        tree.GetComponent<DropContainer>().isVisible = visibleLoot;
        RecoverableResource spot = go.AddComponent<RecoverableResource>();
        spot.resource = tree.transform;
        spot.timer = timer;
        // Null for the test of a box placed without a scenes manager.
        spot.scenesManager = withScenes ? scenesManager : null;
        go.SetActive(true);
        return spot;
    }

    CollectButtonController MakeCollectButton(PlayerManager player)
    {
        GameObject go = new GameObject("CollectButton");
        go.SetActive(false);
        CollectButtonController button = go.AddComponent<CollectButtonController>();
        button.icon = go.AddComponent<Image>();
        button.inventorySO = player.playerInventory.inventorySO;
        // Sprites named after the tools, so tests can read the chosen icon by its name.
        button.handSprite = new Sprite("hand");
        button.axeSprite = new Sprite("axe");
        button.hoeSprite = new Sprite("hoe");
        button.pickaxeSprite = new Sprite("pickaxe");
        go.SetActive(true);
        return button;
    }

    DisplayWeapon MakeQuickSlot(PlayerManager player, InventorySlotType type)
    {
        GameObject go = new GameObject("QuickSlot");
        go.SetActive(false);
        DisplayWeapon slot = go.AddComponent<DisplayWeapon>();
        slot.inventorySO = player.playerInventory.inventorySO;
        slot.DisplayType = type;
        slot.Sprites = ScriptableObject.CreateInstance<SpriteAtlasContainer>();
        // One atlas with the sprites of the two items the quick-slot test shows, spear and
        // berries.
        SpriteAtlas atlas = new SpriteAtlas();
        atlas.sprites.Add(new Sprite("spear"));
        atlas.sprites.Add(new Sprite("berries"));
        slot.Sprites.ItemsAtlases = new List<SpriteAtlas> { atlas };
        slot.Sprites.TechnologyAtlases = new List<SpriteAtlas>();
        slot.Sprites.otherAtlases = new List<SpriteAtlas>();
        slot.Sprites.boxes = new SpriteAtlas();
        // The cell view of the inventory screen, which stays closed.
        GameObject view = new GameObject("View");
        view.SetActive(false);
        slot.item = view.AddComponent<EquipmnetItemView>();
        // The images and count text are children created by Child.
        slot.mainImage = Child<Image>(go, "Main");
        slot.DefaultIcon = Child<Image>(go, "Default");
        slot.durability = Child<Image>(go, "Durability");
        slot.countText = Child<Text>(go, "Count");
        go.SetActive(true);
        return slot;
    }

    BllodController MakeBloodOverlay()
    {
        GameObject go = new GameObject("Blood");
        go.SetActive(false);
        BllodController blood = go.AddComponent<BllodController>();
        blood.playerStatsSO = statsSO;
        blood.image = Child<Image>(go, "Overlay");
        // The overlay starts opaque red and hidden until damage shows it.
        blood.image.color = new Color(1, 0, 0, 1);
        blood.bloodDisplay = blood.image.transform;
        blood.bloodDisplay.gameObject.SetActive(false);
        go.SetActive(true);
        return blood;
    }

    ParticlesManager MakeParticles()
    {
        GameObject go = new GameObject("Particles");
        go.SetActive(false);
        ParticlesManager particles = go.AddComponent<ParticlesManager>();
        particles.playerStatsSO = statsSO;
        // Every public GameObject field gets a prefab with a particle system under the inactive
        // prefabs root, named after the field.
        foreach (FieldInfo field in typeof(ParticlesManager).GetFields().Where(f => f.FieldType == typeof(GameObject)))
        {
            // The level-up prefab is named LvlUp, and it and the building particle also get a
            // second system as a child, so a check on names starting with LvlUp covers both
            // level-up systems.
            GameObject prefab = new GameObject(field.Name == "lvlUpParticlePrefab" ? "LvlUp" : field.Name);
            prefab.transform.SetParent(prefabs.transform);
            prefab.AddComponent<ParticleSystem>();
            if (field.Name == "lvlUpParticlePrefab" || field.Name == "buildingParticle")
            {
                GameObject second = new GameObject(field.Name == "lvlUpParticlePrefab" ? "LvlUp2" : "Building2");
                second.transform.SetParent(prefab.transform);
                second.AddComponent<ParticleSystem>();
            }
            field.SetValue(particles, prefab);
        }
        // Every public Vector3SO field gets a fresh instance.
        foreach (FieldInfo field in typeof(ParticlesManager).GetFields().Where(f => f.FieldType == typeof(Vector3SO)))
        {
            field.SetValue(particles, ScriptableObject.CreateInstance<Vector3SO>());
        }
        go.SetActive(true);
        return particles;
    }

    PlayerRewards MakeRewards()
    {
        RewardsStorage storage = ScriptableObject.CreateInstance<RewardsStorage>();
        // Only rewards 1 and 2 exist, so saved entries for other IDs are dropped on load.
        storage.rewards = new List<RewardContainter>
        {
            new RewardContainter { id = 1, name = "CommonBox", chest = RewardChestType.CommonBox },
            new RewardContainter { id = 2, name = "RareBox", chest = RewardChestType.RareBox }
        };
        GameObject go = new GameObject("Player");
        go.SetActive(false);
        go.tag = "Player";
        PlayerRewards rewards = go.AddComponent<PlayerRewards>();
        rewards.rewardsStorage = storage;
        go.SetActive(true);
        return rewards;
    }

    ChestCountDisplayer MakeChestBadge()
    {
        GameObject go = new GameObject("ChestBadge");
        go.SetActive(false);
        ChestCountDisplayer badge = go.AddComponent<ChestCountDisplayer>();
        badge.countText = go.AddComponent<Text>();
        go.SetActive(true);
        return badge;
    }

    DamageTextEmmiter MakeDamageText()
    {
        GameObject go = new GameObject("DamageText");
        go.SetActive(false);
        DamageTextEmmiter emitter = go.AddComponent<DamageTextEmmiter>();
        emitter.playerStatsSO = statsSO;
        GameObject number = new GameObject("Number");
        // The number prefab lives under the inactive prefabs root; shown numbers appear as
        // children of the emitter, where the tests count them.
        number.transform.SetParent(prefabs.transform);
        emitter.textPrefab = number.AddComponent<Text>();
        go.SetActive(true);
        return emitter;
    }

    T MakePrefab<T>(string name) where T : Component
    {
        // Parented under the inactive root, so the components of the prefab stay asleep.
        GameObject go = new GameObject(name);
        go.transform.SetParent(prefabs.transform);
        return go.AddComponent<T>();
    }

    static ObjectLoot MakeLoot(string key, int itemId, int count)
    {
        ObjectLoot loot = new ObjectLoot { key = key };
        // Chance 100 and equal minimum and maximum make the drop certain and fixed: the tree
        // always gives two wood.
        ItemsCollection collection = new ItemsCollection { chance = 100 };
        collection.items.Add(new Item { itemID = itemId, minValue = count, maxValue = count });
        loot.collections.Add(collection);
        return loot;
    }

    static InventorySlot WeaponSlot(PlayerManager player)
    {
        return player.playerInventory.EquipmentSlots.First(s => s.SlotType == InventorySlotType.Weapon);
    }

    static string SaveKey(RecoverableResource spot)
    {
        // Reads the private key under which the spot saves its state in PlayerPrefs.
        return (string)typeof(RecoverableResource).GetField("nameSave", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(spot);
    }

    /// <summary>The notices' list on screen, fed by the game's notification event.</summary>
    Transform MakeNotices()
    {
        GameObject go = new GameObject("Notices");
        go.SetActive(false);
        NotificationSystem system = go.AddComponent<NotificationSystem>();
        system.localizationDictionary = ScriptableObject.CreateInstance<LocalizationDictionary>();
        GameObject list = new GameObject("List");
        list.AddComponent<RectTransform>();
        list.transform.SetParent(go.transform);
        system.parrentTransform = list.transform;
        NotificationContainer notice = MakePrefab<NotificationContainer>("Notice");
        notice.messageText = Child<Text>(notice.gameObject, "Text");
        notice.iconImage = Child<Image>(notice.gameObject, "Icon");
        system.transformMessage = notice.transform;
        // Each Sprite field gets a sprite named after the field, so Notices can tell a notice's
        // kind by its icon's name, such as newLevelSprite.
        foreach (FieldInfo field in typeof(NotificationSystem).GetFields().Where(f => f.FieldType == typeof(Sprite)))
        {
            field.SetValue(system, new Sprite(field.Name));
        }
        NotificationEventListener listener = go.AddComponent<NotificationEventListener>();
        listener.Event = notifications;
        listener.notificationSystem = system;
        go.SetActive(true);
        // Returns the list, under which the shown notices are children.
        return list.transform;
    }

    /// <summary>The kinds of the notices shown, by their icons.</summary>
    List<string> Notices()
    {
        // Every notice in the list, in child order, by its icon's sprite name.
        return notices.GetComponentsInChildren<NotificationContainer>().Select(n => n.iconImage.sprite.name).ToList();
    }

    /// <summary>Runs frames while real time passes, for the timers that read the clock.</summary>
    static bool RunRealTime(Func<bool> condition, double seconds)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (watch.Elapsed.TotalSeconds < seconds)
        {
            Engine.RunFrame();
            if (condition())
            {
                return true;
            }
            // Sleeps 10 ms between frames so real time passes without spinning.
            Thread.Sleep(10);
        }
        // One last check after the time runs out, so a condition met during the final sleep still
        // counts.
        return condition();
    }
}
