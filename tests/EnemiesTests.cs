/*
 * Tests the enemy system end to end on an engine harness: scenes are registered as callbacks that
 * build their objects, frames are stepped by hand, and each test asserts on the components
 * afterwards. The constructor builds the shared fixtures. These are a base-stats table per enemy
 * type and level, the per-scene placement settings with their save list, the state decisions and
 * actions, and a registered crab prefab. The helpers at the end assemble the pieces: enemy prefabs
 * kept under an inactive root, spawners driven by the scene settings, respawners with a death
 * timer, and a player. A test that reloads a scene runs its registered callback again, so the
 * objects it captures are the ones from the latest load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Enemies: placing by scene settings, the state machine (chase, attack, heal), death with its loot
/// box and experience, and respawn.
/// </summary>
public class EnemiesTests : GameTest
{
    /// <summary>
    /// The enemy prefab's layer. The heal ability's mask, the player's enemy detector and the
    /// physics overlap in the loot test all use this value too, so they must agree.
    /// </summary>
    const int enemyLayer = 10;
    /// <summary>
    /// The layer given to each loot box made by MakeLootBox.
    /// </summary>
    const int lootBoxLayer = 11;
    /// <summary>
    /// The only game scene given to scenesManager, and the scene whose name the placement settings
    /// list.
    /// </summary>
    const string island = "Island1";
    /// <summary>
    /// The home scene. The respawn timer key in the scene-load test begins with this name.
    /// </summary>
    const string home = "L01_Home";

    /// <summary>
    /// One stats instance, passed to LocReporter, every enemy state controller, the inventory, the
    /// player manager and the player state controller.
    /// </summary>
    readonly PlayerStatsSO playerStatsSO;
    /// <summary>
    /// The base-stats table that each EnemyStatesLoader reads by type and level.
    /// </summary>
    readonly EnemyBaseStateStorage stateStorage;
    readonly ScenesManager scenesManager;
    /// <summary>
    /// Holds both the placement settings and the list of saves, so deaths saved during a test are
    /// still there on the next scene load.
    /// </summary>
    readonly EnemiesScenesStorage enemiesStorage;
    // Inactive, so what it holds plays the part of the prefab assets.
    readonly GameObject prefabs;
    /// <summary>
    /// Order matters: MakeEnemyPrefab assigns entries 0 to 3 as the close-attack, distance-attack,
    /// heal and active decisions.
    /// </summary>
    readonly EnemyDecision[] decisions;
    /// <summary>
    /// All enemy prefabs share this one action instance and the chase action below it.
    /// </summary>
    readonly EnemyAction attackAction;
    readonly EnemyAction chaseAction;
    readonly Vector3SO playerPosition;

    public EnemiesTests()
    {
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        // Keeps the prefab root and its children alive through the LoadScene calls that several
        // tests make.
        UnityEngine.Object.DontDestroyOnLoad(prefabs);
        playerStatsSO = ScriptableObject.CreateInstance<PlayerStatsSO>();
        playerPosition = ScriptableObject.CreateInstance<Vector3SO>();
        // A static field, so it is pointed at this test's stats instance on every construction.
        LocReporter.playerStatsSO = playerStatsSO;
        stateStorage = ScriptableObject.CreateInstance<EnemyBaseStateStorage>();
        // Crab level 1 has 30 HP, power 4 and gives 10 experience. Crab level 2 has 50, 7 and 20
        // with speed 3. The level-2 skeleton alone has a heal range of 6 and a heal power of 10.
        stateStorage.stateList = new EnemyBaseStateList { baseStates = new List<EnemyBaseState>
        {
            new EnemyBaseState { enemyType = EnemyType.Crab, enemyLevel = 1, maximumHP = 30, playerDetectRadius = 6, attackCloseRange = 1.5f, attackClosePower = 4, attackCloseRate = 1.5f, giveExpirience = 10, movementSpeed = 2.5f },
            new EnemyBaseState { enemyType = EnemyType.Crab, enemyLevel = 2, maximumHP = 50, playerDetectRadius = 6, attackCloseRange = 1.5f, attackClosePower = 7, attackCloseRate = 1.5f, giveExpirience = 20, movementSpeed = 3f },
            new EnemyBaseState { enemyType = EnemyType.Skeleton, enemyLevel = 2, maximumHP = 60, playerDetectRadius = 8, attackCloseRange = 2, attackClosePower = 8, attackCloseRate = 1.5f, giveExpirience = 30, movementSpeed = 3, hillRange = 6, hillPower = 10 }
        } };
        scenesManager = ScriptableObject.CreateInstance<ScenesManager>();
        scenesManager.homeScene = home;
        scenesManager.gameScenes = new List<string> { island };
        scenesManager.iventScene = new List<string>();
        enemiesStorage = ScriptableObject.CreateInstance<EnemiesScenesStorage>();
        // Starts empty, so a test can count exactly the saves it caused.
        enemiesStorage.allEnemiesSave.enemySaves = new List<EnemySave>();
        // One scene, one area "beach", one level-2 crab entry with countInScene 2 and both chances
        // at 100. With three spawners, that leaves two crabs and one spawner without an enemy.
        enemiesStorage.concreteSceneEnemies.concreteSceneEnemies = new List<ConcreteSceneEnemies>
        {
            new ConcreteSceneEnemies { sceneName = island, concreteAreaEnemies = new List<ConcreteAreaEnemies>
            {
                new ConcreteAreaEnemies { areaKey = "beach", concreteEnemies = new List<ConcreteEnemy>
                {
                    new ConcreteEnemy { enemyType = EnemyType.Crab, enemyLevel = 2, countInScene = 2, lootKey = "crab_loot", chanceToSelect = 100, chanceToInstatiate = 100 }
                } }
            } }
        };
        decisions = new EnemyDecision[]
        {
            ScriptableObject.CreateInstance<SwitchCloseAttackDecision>(),
            ScriptableObject.CreateInstance<SwitchDistanceAttackDecision>(),
            ScriptableObject.CreateInstance<SwitchHillDecision>(),
            ScriptableObject.CreateInstance<ActiveStateDecision>()
        };
        attackAction = ScriptableObject.CreateInstance<AttackAction>();
        chaseAction = ScriptableObject.CreateInstance<ChaseAction>();
        // MakeControlledEnemy sets no prefab on its spawners. This crab, registered under the
        // resource path, is the one that path names.
        Resources.Register("EnemiesPrefabs/Crab", MakeEnemyPrefab("Crab", false));
    }

    [Fact]
    public void EnteringASceneLoadedAsTheGameLoadsItPlacesTheChosenEnemiesWithTheirBaseStats()
    {
        // Filled inside the scene callback, which runs only when the scene loads.
        List<ControlledEnemy> spawners = new List<ControlledEnemy>();
        UnityEngine.SceneManagement.SceneManager.RegisterScene(island, () =>
        {
            new GameObject("Enemies").AddComponent<SceneEnemiesController>().enemiesScenesStorageSO = enemiesStorage;
            for (int i = 0; i < 3; i++)
            {
                spawners.Add(MakeControlledEnemy("Spawner", new Vector3(10 * i, 0, 20)));
            }
        });

        // As GameManager.LoadingSceneRealProgress: loaded additively, made active once loaded.
        AsyncOperation load = scenesManager.LoadingLevel(island);
        // Steps frames until the additive load reports done.
        Engine.RunUntil(() => load.isDone);
        scenesManager.SetActive(island);
        // Two frames for the spawners to read the settings and place their crabs.
        Engine.RunFrames(2);

        // Only active spawners count. The one left without an enemy has been hidden.
        List<MobHealth> placed = spawners.Where(s => s.gameObject.activeSelf).Select(s => s.GetComponentInChildren<MobHealth>()).ToList();
        // Three spawners against countInScene 2: two crabs placed.
        Assert.Equal(2, placed.Count);
        Assert.All(placed, mob =>
        {
            Assert.Equal(EnemyType.Crab, mob.enemyType);
            // 50 is crab level 2's maximumHP. Current HP starts full.
            Assert.Equal(50, mob.maximumHP);
            Assert.Equal(50, mob.currentHP);
            Assert.Equal(20, mob.Expirience);
            Assert.Equal(7, mob.GetComponent<EnemyCloseAttackAbility>().attackClosePower);
            Assert.Equal(3f, mob.GetComponent<NavMeshAgent>().speed);
            Assert.Equal("crab_loot", mob.boxInTheMob.GetComponent<DropContainer>().lootKey);
        });
        // The spawner left over is hidden for good: saved as dead.
        Assert.Single(enemiesStorage.allEnemiesSave.enemySaves, s => s.enemyDead);
    }

    [Fact]
    public void AnEnemyThatDetectsThePlayerChasesItAndItsHitHurtsThePlayerAndWearsTheArmour()
    {
        PlayerManager player = MakePlayer(Vector3.zero);
        InventorySlot chest = player.playerInventory.EquipmentSlots.First(s => s.SlotType == InventorySlotType.Chest);
        // Durability 50 less the item's durabilityDecrement 2 gives the 48 asserted below.
        chest.ItemInfo = new ArmorItemInfo { Id = 40, Name = "Shell", InventorySlotType = InventorySlotType.Chest, maxDurability = 100, durabilityDecrement = 2 };
        chest.currentDurability = 50;
        player.currentPlayerStats.playerCurrentArmor = 3;
        // A level-1 crab at x = 5. Its detect radius of 6 covers the player at the origin.
        EnemyController spawner = MakeRespawner(new Vector3(5, 0, 0), 1);

        // Ten frames are enough to move the crab toward the player, so its x falls below 5.
        Engine.RunFrames(10);
        Transform enemy = spawner.enemyTransform;
        Assert.True(enemy.position.x < 5f);
        // Gives up after 300 frames. The returned bool makes a timeout fail the test.
        Assert.True(Engine.RunUntil(() => enemy.GetComponentInChildren<Animator>().GetBool("closeAttack"), 300));
        Assert.Equal(StateEnum.CloseAttack, enemy.GetComponent<EnemyStateController>().stateEnum);
        // Inside the level-1 crab's attackCloseRange of 1.5.
        Assert.True(Vector3.Distance(enemy.position, player.transform.position) < 1.5f);

        // Calls the animation event directly, since no animation clip plays here.
        enemy.GetComponentInChildren<EnemyAnimationEvents>().MakeCloseDamageToPlayer();

        // Power 4 less a third of the armour 3.
        Assert.Equal(97, player.currentPlayerStats.playerCurrentHP);
        Assert.Equal(48, chest.currentDurability);
    }

    [Fact]
    public void TheHealersSpellHealsTheEnemiesAroundIt()
    {
        // At z = 7 the player is inside the skeleton's detect radius of 8 but outside its close
        // range of 2.
        PlayerManager player = MakePlayer(new Vector3(0, 0, 7));
        // A level-2 skeleton, the only type whose prefab gets the heal ability.
        EnemyController healer = MakeRespawner(Vector3.zero, 2, EnemyType.Skeleton);
        // At distance 3, inside the heal range of 6. The far one at 20 is outside it.
        MobHealth near = MakeRespawner(new Vector3(3, 0, 0), 1).enemyTransform.GetComponent<MobHealth>();
        MobHealth far = MakeRespawner(new Vector3(-20, 0, 0), 1).enemyTransform.GetComponent<MobHealth>();
        Engine.RunFrames(2);
        // 30 less 25 leaves 5. A heal of 10 brings it to the 15 asserted below.
        near.MobDamage(25);
        far.MobDamage(25);
        // 60 less 20 leaves 40, and the healer's HP is still 40 after its own spell.
        healer.enemyTransform.GetComponent<MobHealth>().MobDamage(20);

        // One frame is enough for the damaged neighbours to switch the healer into the heal state.
        Engine.RunFrame();
        Transform healerEnemy = healer.enemyTransform;
        Assert.Equal(StateEnum.HillAbillity, healerEnemy.GetComponent<EnemyStateController>().stateEnum);
        Assert.True(healerEnemy.GetComponentInChildren<Animator>().GetBool("spellAttack"));

        healerEnemy.GetComponentInChildren<EnemyAnimationEvents>().MakeHillSpell();

        Assert.Equal(15, near.currentHP);
        // Out of range, so it stays at 5.
        Assert.Equal(5, far.currentHP);
        Assert.Equal(40, healerEnemy.GetComponent<MobHealth>().currentHP);

        // The player comes within close-attack range: the healer leaves the spell.
        player.transform.position = new Vector3(0, 0, 1);
        Engine.RunFrame();
        Assert.False(healerEnemy.GetComponentInChildren<Animator>().GetBool("spellAttack"));
    }

    [Fact]
    public void ThePlayersKillingHitDropsTheLootBoxGivesExperienceAndCountsForKillQuests()
    {
        PlayerQuestsController daily = null;
        PlayerActionsCounters counters = ScriptableObject.CreateInstance<PlayerActionsCounters>();
        counters.prefsStorageSO = ScriptableObject.CreateInstance<PlayerPrefsStorage>();
        // The callback runs before the player is activated, so the components it adds wake
        // together with the rest of the player.
        PlayerManager player = MakePlayer(Vector3.zero, go =>
        {
            daily = DailyKillQuests(go);
            // The kill's listener, as on the prefab; the resource detector it also listens to stays idle.
            go.AddComponent<ResourceDetector>().enabled = false;
            go.AddComponent<MiniTutorial>().actionsCounters = counters;
        });
        // Placed at x = 1, close to the player at the origin.
        EnemyController spawner = MakeRespawner(new Vector3(1, 0, 0), 1);
        Engine.RunFrames(2);
        MobHealth mob = spawner.enemyTransform.GetComponent<MobHealth>();
        // Lowered so that a single player hit is a killing one.
        mob.currentHP = 5;
        PlayerStateController state = player.GetComponent<PlayerStateController>();
        // Set by hand because MakePlayer disables the state controller that would choose the
        // target.
        state.currentEnemy = mob.transform;
        player.GetComponentInChildren<PlayerAnimationsEvents>().MakeDamageToEnemy();

        Assert.True(mob.enemyDead);
        Assert.Equal(1, counters.enemyKill);
        // The daily crab quest advances; the others, of another kind, do not.
        Assert.Equal(new[] { 1, 0, 0 }, daily.quests.Select(q => q.progress));
        // The level-1 crab's giveExpirience of 10.
        Assert.Equal(10, player.currentPlayerStats.playerCurrentExperience);
        GameObject box = spawner.boxInTheEnemy;
        Assert.True(box.activeInHierarchy);
        // The box is moved to where the enemy died.
        Assert.Equal(mob.transform.position, box.transform.position);
        // The spawner drops its reference to the dead enemy.
        Assert.Null(spawner.enemyTransform);
        // The body leaves the enemies' layer at once and is removed after the death clip.
        Assert.Empty(Physics.OverlapSphere(Vector3.zero, 5, 1 << enemyLayer));
        Engine.RunFrames(100);
        // Unity's overloaded equality reports a destroyed object as null, which a plain null check
        // on the reference would not.
        Assert.True(mob == null);
    }

    [Fact]
    public void AKilledEnemyStaysDeadAcrossSceneLoadsUntilItsTimerHasRunOut()
    {
        // Reassigned on every load of home, since the callback builds a new player and a new
        // respawner each time.
        EnemyController spawner = null;
        UnityEngine.SceneManagement.SceneManager.RegisterScene(home, () =>
        {
            MakePlayer(new Vector3(0, 0, 30));
            // Named "Respawner20" from x = 2 and z = 0. The player at z = 30 is out of the crab's
            // reach.
            spawner = MakeRespawner(new Vector3(2, 0, 0), 1, EnemyType.Crab, 600);
        });
        UnityEngine.SceneManagement.SceneManager.LoadScene(home);
        Engine.RunFrames(2);
        // 100 exceeds the level-1 crab's 30 HP, so this hit kills it.
        spawner.enemyTransform.GetComponent<MobHealth>().MobDamage(100);
        // RecoverableEnemy checks every one to five seconds and saves the time of death.
        Engine.RunFrames(160);

        UnityEngine.SceneManagement.SceneManager.LoadScene(home);
        Engine.RunFrames(2);
        // The new respawner finds the saved death and places nothing.
        Assert.False(spawner.enemySpowned);
        Assert.Null(spawner.GetComponentInChildren<MobHealth>());

        // Eleven minutes after the death: the ten-minute timer has run out.
        string key = home + "_" + spawner.name + "_" + "200";
        // Overwrites the saved time of death with a moment eleven minutes ago.
        new SaveLoadResource().SaveResourceTimer(key, DateTime.Now - TimeSpan.FromMinutes(11));
        UnityEngine.SceneManagement.SceneManager.LoadScene(home);
        Engine.RunFrames(2);
        Assert.True(spawner.enemySpowned);
        // A fresh level-1 crab, at its full 30 HP.
        Assert.Equal(30, spawner.GetComponentInChildren<MobHealth>().currentHP);
    }

    [Fact]
    public void AKilledEnemyComesBackInTheSceneOnceItsTimerHasRunOut()
    {
        MakePlayer(new Vector3(0, 0, 30));
        // A very short timer, so the respawn happens while frames are stepped.
        EnemyController spawner = MakeRespawner(new Vector3(2, 0, 0), 1, EnemyType.Crab, 0.05f);
        Engine.RunFrames(2);
        Transform first = spawner.enemyTransform;
        first.GetComponent<MobHealth>().MobDamage(100);

        // Waits up to 2000 frames for the respawner to hold an enemy again.
        Assert.True(Engine.RunUntil(() => spawner.enemyTransform != null, 2000));
        // A new instance, not the dead one brought back.
        Assert.NotSame(first, spawner.enemyTransform);
        Assert.False(spawner.enemyTransform.GetComponent<MobHealth>().enemyDead);
    }

    [Fact]
    public void AnEnemyIgnoresAPlayerOutsideItsDetectRadiusAndADeadPlayer()
    {
        // At distance 7, just outside the level-1 crab's detect radius of 6.
        PlayerManager player = MakePlayer(new Vector3(7, 0, 0));
        EnemyController spawner = MakeRespawner(Vector3.zero, 1);
        Engine.RunFrames(10);
        // The crab has not moved after ten frames.
        Assert.Equal(Vector3.zero, spawner.enemyTransform.position);

        player.transform.position = new Vector3(1, 0, 0);
        // Now in close range, but the shared stats mark the player dead.
        player.currentPlayerStats.isDie = true;
        Engine.RunFrames(10);
        Assert.Equal(Vector3.zero, spawner.enemyTransform.position);
        Assert.False(spawner.enemyTransform.GetComponentInChildren<Animator>().GetBool("closeAttack"));
    }

    [Fact]
    public void AnEnemyOutOfCloseRangeLeavesTheAttackAndChasesAgain()
    {
        // Distance 1, inside the close range of 1.5.
        PlayerManager player = MakePlayer(new Vector3(1, 0, 0));
        EnemyController spawner = MakeRespawner(Vector3.zero, 1);
        Transform enemy = spawner.enemyTransform;
        Assert.True(Engine.RunUntil(() => enemy.GetComponentInChildren<Animator>().GetBool("closeAttack"), 300));

        // Distance 5: outside the close range but inside the detect radius of 6, so the crab
        // should chase.
        player.transform.position = new Vector3(5, 0, 0);
        Engine.RunFrames(10);

        Assert.False(enemy.GetComponentInChildren<Animator>().GetBool("closeAttack"));
        Assert.Equal(StateEnum.Deffault, enemy.GetComponent<EnemyStateController>().stateEnum);
        // The crab has moved off the origin toward the player.
        Assert.True(enemy.position.x > 0.5f);
    }

    [Fact]
    public void AHitShowsTheEnemysHealthOnTheHighlightAndAKilledEnemyIsHitNoMore()
    {
        // Within the player's enemy detector, outside the enemy's detect radius.
        PlayerManager player = MakePlayer(new Vector3(0, 0, 8));
        EnemyController spawner = MakeRespawner(Vector3.zero, 1);
        Engine.RunFrames(2);
        MobHealth mob = spawner.enemyTransform.GetComponent<MobHealth>();

        mob.MobDamage(12);
        // The copy under the prefab root has a parent. Only the shown instance has none, and
        // Single checks there is exactly one.
        EnemyCanvasDisplayer highlight = UnityEngine.Object.FindObjectsOfType<EnemyCanvasDisplayer>().Single(d => d.transform.parent == null);
        // 30 less 12 leaves 18 of 30, and 18 / 30 = 0.6 fills the circle.
        Assert.Equal("18/30", highlight.healthText.text);
        Assert.Equal(0.6f, highlight.healthCircle.fillAmount, 3);

        // The first hit takes 18 to 0. The second lands on a dead enemy.
        mob.MobDamage(40);
        mob.MobDamage(40);
        Assert.Equal(0, mob.currentHP);
        // Experience is given once: 10, not 20.
        Assert.Equal(10, player.currentPlayerStats.playerCurrentExperience);
    }

    [Fact]
    public void AnEnemyKilledAtAControlledSpawnerIsSavedDeadAndStaysHiddenAndAPlacedOneStaysOnTheNextVisits()
    {
        ControlledEnemy spawner = null;
        UnityEngine.SceneManagement.SceneManager.RegisterScene(island, () =>
        {
            MakePlayer(new Vector3(0, 0, 30));
            new GameObject("Enemies").AddComponent<SceneEnemiesController>().enemiesScenesStorageSO = enemiesStorage;
            spawner = MakeControlledEnemy("Spawner", new Vector3(2, 0, 0));
        });
        UnityEngine.SceneManagement.SceneManager.LoadScene(island);
        Engine.RunFrames(2);
        // The level-2 crab has 50 HP, so this hit kills it.
        spawner.GetComponentInChildren<MobHealth>().MobDamage(100);

        // The spawner stays, for the loot box it holds.
        Assert.True(spawner.gameObject.activeSelf);
        Assert.True(spawner.boxInTheEnemy.activeInHierarchy);
        // xUnit builds a new instance for each test, so this is the only save in the list.
        Assert.True(Assert.Single(enemiesStorage.allEnemiesSave.enemySaves).enemyDead);

        UnityEngine.SceneManagement.SceneManager.LoadScene(island);
        Engine.RunFrames(2);
        // The spawner built on this load reads the dead save and hides itself.
        Assert.False(spawner.gameObject.activeSelf);

        // A beach of twelve spawners where half place their crab: each keeps what it got on every visit.
        // A spawner in an area the settings do not list never gets an enemy.
        List<ControlledEnemy> beach = new List<ControlledEnemy>();
        ControlledEnemy cliff = null;
        // The shared beach crab entry. Changing it here changes what the next loads place.
        ConcreteEnemy crab = enemiesStorage.concreteSceneEnemies.concreteSceneEnemies[0].concreteAreaEnemies[0].concreteEnemies[0];
        crab.countInScene = 12;
        crab.chanceToInstatiate = 50;
        UnityEngine.SceneManagement.SceneManager.RegisterScene(island, () =>
        {
            new GameObject("Enemies").AddComponent<SceneEnemiesController>().enemiesScenesStorageSO = enemiesStorage;
            // The callback runs on every load, so the list keeps only the latest visit's spawners.
            beach.Clear();
            for (int i = 0; i < 12; i++)
            {
                beach.Add(MakeControlledEnemy("Beach", new Vector3(10 * i, 0, 50)));
            }
            cliff = MakeControlledEnemy("Cliff", new Vector3(0, 20, 80));
            // Set after the helper has already activated the spawner with area "beach".
            cliff.areaKey = "cliff";
        });
        bool[] placed = null;
        // Four loads of the same scene, to check the placement repeats.
        for (int visit = 0; visit < 4; visit++)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(island);
            Engine.RunFrames(2);
            bool[] now = beach.Select(s => s.GetComponentInChildren<MobHealth>() != null).ToArray();
            // The first visit's pattern becomes the reference for the later ones.
            placed ??= now;
            Assert.Equal(placed, now);
            Assert.Null(cliff.GetComponentInChildren<MobHealth>());
        }
    }

    // ---- set-up, as the scenes and prefabs would have it ----

    GameObject MakeEnemyPrefab(string name, bool healer)
    {
        // Kept under the inactive prefab root, so its components stay dormant until the enemy is
        // instantiated.
        GameObject enemy = new GameObject(name);
        enemy.transform.SetParent(prefabs.transform);
        enemy.layer = enemyLayer;
        enemy.AddComponent<SphereCollider>();
        enemy.AddComponent<NavMeshAgent>();
        enemy.AddComponent<AudioSource>();
        enemy.AddComponent<EnemySoundManager>();
        enemy.AddComponent<EnemyAnimationController>();
        enemy.AddComponent<MobHealth>();
        enemy.AddComponent<EnemyCloseAttackAbility>();
        enemy.AddComponent<EnemyCallEnemyAbility>();
        if (healer)
        {
            // Only healers get the ability. Its mask picks out other enemies by layer.
            enemy.AddComponent<EnemyHillAbility>().mask = 1 << enemyLayer;
        }
        EnemyStateController controller = enemy.AddComponent<EnemyStateController>();
        controller.playerStatsSO = playerStatsSO;
        controller.playerPosition = playerPosition;
        controller.enemyAttack = ScriptableObject.CreateInstance<GameEvent>();
        // Every prefab shares the same decision instances. The indices follow the order of the
        // decisions array.
        controller.closeAttackDecision = decisions[0];
        controller.distanceAttackDecision = decisions[1];
        controller.hillDecision = decisions[2];
        controller.activeDecision = decisions[3];
        controller.attackAction = attackAction;
        controller.chaseAction = chaseAction;
        // A child holds the animator and animation events. Tests reach them through
        // GetComponentInChildren.
        GameObject model = new GameObject("Model");
        model.transform.SetParent(enemy.transform);
        model.AddComponent<Animator>();
        model.AddComponent<EnemyAnimationEvents>();
        return enemy;
    }

    GameObject MakeLootBox(Transform parent)
    {
        GameObject box = new GameObject("LootBox");
        // Hidden until a death shows it. The loot tests assert it is active after a kill.
        box.SetActive(false);
        box.layer = lootBoxLayer;
        box.transform.SetParent(parent);
        box.AddComponent<DropContainer>();
        return box;
    }

    ControlledEnemy MakeControlledEnemy(string name, Vector3 position)
    {
        GameObject go = new GameObject(name);
        // Built inactive so that every field is set before its components wake at
        // go.SetActive(true).
        go.SetActive(false);
        go.transform.position = position;
        EnemyStatesLoader loader = go.AddComponent<EnemyStatesLoader>();
        loader.stateStorage = stateStorage;
        ControlledEnemy spawner = go.AddComponent<ControlledEnemy>();
        spawner.enemiesScenesStorageSO = enemiesStorage;
        // Matches the one area listed in the placement settings.
        spawner.areaKey = "beach";
        spawner.respownPoint = go.transform;
        spawner.boxInTheEnemy = MakeLootBox(go.transform);
        go.SetActive(true);
        return spawner;
    }

    EnemyController MakeRespawner(Vector3 position, int level, EnemyType type = EnemyType.Crab, float timer = 60f)
    {
        // The name is built from x and z, so a position of (5, 0, 0) gives "Respawner50". The
        // timer key depends on this name.
        GameObject go = new GameObject("Respawner" + position.x + position.z);
        go.SetActive(false);
        go.transform.position = position;
        EnemyStatesLoader loader = go.AddComponent<EnemyStatesLoader>();
        loader.stateStorage = stateStorage;
        loader.enemyType = type;
        loader.enemyLevel = level;
        EnemyController spawner = go.AddComponent<EnemyController>();
        // Each respawner gets its own freshly made prefab. Only a Skeleton's includes the heal
        // ability.
        spawner.enemyPrefab = MakeEnemyPrefab(type.ToString(), type == EnemyType.Skeleton);
        spawner.respownPoint = go.transform;
        spawner.boxInTheEnemy = MakeLootBox(go.transform);
        RecoverableEnemy recoverable = go.AddComponent<RecoverableEnemy>();
        recoverable.scenesManager = scenesManager;
        // The default is 60. The tests pass 600 for the scene-load case and 0.05 for a quick
        // respawn.
        recoverable.timer = timer;
        go.SetActive(true);
        return spawner;
    }

    PlayerManager MakePlayer(Vector3 position, Action<GameObject> more = null)
    {
        GameObject go = new GameObject("Player");
        // Built inactive so that all components and fields are in place before any of them wake.
        go.SetActive(false);
        go.tag = "Player";
        go.layer = 9;
        go.transform.position = position;
        GameObject man = new GameObject("Man");
        man.transform.SetParent(go.transform);
        new GameObject("Hair").transform.SetParent(man.transform);
        new GameObject("Default_Pants").transform.SetParent(man.transform);
        man.AddComponent<Animator>();
        PlayerAnimationsEvents events = man.AddComponent<PlayerAnimationsEvents>();
        events.playerAttackEvent = ScriptableObject.CreateInstance<GameEvent>();
        GameObject woman = new GameObject("Woman");
        woman.transform.SetParent(go.transform);

        go.AddComponent<NavMeshAgent>();
        PlayerManager manager = go.AddComponent<PlayerManager>();
        manager.currentPlayerStatsSO = playerStatsSO;
        manager.manModel = man;
        manager.womanModel = woman;
        manager.notificationEvent = ScriptableObject.CreateInstance<NotificationEvent>();
        Events(manager);
        Inventory inventory = go.AddComponent<Inventory>();
        inventory.inventorySO = ScriptableObject.CreateInstance<InventorySO>();
        inventory.playerStats = playerStatsSO;
        inventory.playerLoot = ScriptableObject.CreateInstance<PlayerLoot>();
        inventory.playerChestsStorageSO = ScriptableObject.CreateInstance<PlayerChestsStorage>();
        inventory.playerChestsStorageSO.playerChests = new List<OneChest>();
        inventory.equipmentModelsMan = new List<Transform> { man.transform };
        inventory.equipmentModelsWoman = new List<Transform> { man.transform };
        inventory.notificationEvent = manager.notificationEvent;
        events.inventory = inventory;
        go.AddComponent<PlayerAnimationController>();
        go.AddComponent<PlayerConroller>().playerPosition = playerPosition;
        EnemyDetector detector = go.AddComponent<EnemyDetector>();
        detector.mask = 1 << enemyLayer;
        // Sets a non-public field on the detector by name, giving it its highlight prefab.
        SetPrivate(detector, "highlightCanvasPrefab", MakeHighlightPrefab());
        PlayerStateController state = go.AddComponent<PlayerStateController>();
        state.playerStatsSO = playerStatsSO;
        state.attackButtonPressed = ScriptableObject.CreateInstance<BoolSO>();
        // The test plays the attack's animation event itself, so the decisions stay off.
        state.enabled = false;
        // Runs while the player is still inactive, so the extra components wake with it.
        more?.Invoke(go);
        go.SetActive(true);
        // Called after activation, once the inventory has woken.
        inventory.LoadEquipmentData();
        return manager;
    }

    /// <summary>
    /// The daily quests on the player prefab (crabs, then two of skeletons): in its Awake it subscribes
    /// to the player's animation events and finds the GameManager, whose boot is the start's.
    /// Its quest download (Start) is the quests part's, so it stays disabled.
    /// </summary>
    PlayerQuestsController DailyKillQuests(GameObject player)
    {
        GameObject manager = new GameObject("GameManager");
        // Kept inactive until its buildVersion text is set, so it wakes with that field filled.
        manager.SetActive(false);
        manager.AddComponent<GameManager>().buildVersion = new GameObject("Version").AddComponent<UnityEngine.UI.Text>();
        manager.SetActive(true);
        // Off before its first frame, so its Start (the boot) never runs.
        Engine.Post(() => manager.GetComponent<GameManager>().enabled = false);
        player.AddComponent<PlayerTechnologies>().playerStatsSO = playerStatsSO;
        PlayerQuestsController daily = player.AddComponent<PlayerQuestsController>();
        daily.enabled = false;
        daily.questsController = ScriptableObject.CreateInstance<PlayerQuestsScriptableObject>();
        daily.inventory = player.GetComponent<Inventory>();
        daily.questStorage = ScriptableObject.CreateInstance<QuestStorage>();
        // One crab quest, then two skeleton quests. A crab kill should therefore give progress 1,
        // 0, 0.
        foreach (EnemyType enemy in new[] { EnemyType.Crab, EnemyType.Skeleton, EnemyType.Skeleton })
        {
            KillQuest quest = ScriptableObject.CreateInstance<KillQuest>();
            quest.enemy = enemy;
            // Three kills per quest, so a single kill leaves each quest unfinished.
            quest.countToDo = 3;
            daily.questStorage.quests.Add(quest);
        }
        return daily;
    }

    EnemyCanvasDisplayer MakeHighlightPrefab()
    {
        GameObject highlight = new GameObject("EnemyHighlight");
        // Parented under the inactive root, so this copy never shows. The detector makes the
        // visible one.
        highlight.transform.SetParent(prefabs.transform);
        highlight.AddComponent<CircleMessGenerator>();
        EnemyCanvasDisplayer displayer = highlight.AddComponent<EnemyCanvasDisplayer>();
        // The image on the highlight object itself serves as the health circle.
        displayer.healthCircle = highlight.AddComponent<UnityEngine.UI.Image>();
        displayer.healthText = new GameObject("Health").AddComponent<UnityEngine.UI.Text>();
        displayer.healthText.transform.SetParent(highlight.transform);
        return displayer;
    }
}
