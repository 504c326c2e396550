/*
 * Plays pooled particle effects chosen through a static selector. OnEnable instantiates one copy
 * of each prefab as a child of this object and caches its ParticleSystem. Callers set the static
 * conreteParticleType and then call PlayParticle. PlayParticle dispatches to a method that moves
 * the cached system to a position read from a Vector3SO asset and plays it. Positions, and for two
 * effects the emission radius, come from shared ScriptableObject values that other code must write
 * before the call.
 */
using UnityEngine;

/// <summary>
/// Drives the switch in PlayParticle. A new member needs its own case there, or it falls to default
/// and plays nothing.
/// </summary>
public enum ParticleType {
    Blood,
    Hill,
    ShamanHill,
    SpeedIncrease,
    ResouceCollected,
    CollectPalm,
    CollectPine,
    CollectStone, 
    CollectIron,
    CollectSulfur,
    CollectClay, 
    CollectCoal,
    PlayerLvlUp,
    PlayerPistolShot,
    PlayerRifleShot,
    BuildingPlace
}

public class ParticlesManager : MonoBehaviour {
    /// <summary>
    /// Static and shared by every instance, so setting it and calling PlayParticle must happen
    /// together or a later write changes what plays.
    /// </summary>
    public static ParticleType conreteParticleType;
    public PlayerStatsSO playerStatsSO;

    // Blood
    public Vector3SO emitPosition;
    public GameObject bloodParticlePrefab;
    private ParticleSystem bloodParticle;

    // HillEffect
    public Vector3SO hillPosition;
    public GameObject hillParticlePrefab;
    private ParticleSystem hillParticle;

    // Upgrade Enemies Speed
    public Vector3SO enemySpeedIncreasePosition;
    public GameObject speedEnemiesPrefab;
    private ParticleSystem speedUpParticle;
    public FloatSO speedUpRadius;

    // Hill Enemies
    public Vector3SO hillEnemyPosition;
    public GameObject hillEnemiesPrefab;
    private ParticleSystem hillEnemiesParticle;
    public FloatSO hillRadius;

    // Resource Collected
    public Vector3SO resourceCollectPosition;
    /// <summary>
    /// The generic collected effect uses resourceCollectedPosition; the per-material drops all use
    /// resourceCollectPosition.
    /// </summary>
    public Vector3SO resourceCollectedPosition;
    public GameObject collectedPrefab;
    private ParticleSystem collectedParticle;

    // PalmDrop
    public GameObject palDripPrefab;
    private ParticleSystem palmDripParticle;

    // PineDrop
    public GameObject pineDripPrefab;
    private ParticleSystem pineDripParticle;

    // StoneDrop
    public GameObject stonePrefab;
    private ParticleSystem stoneParticle;

    // IronDrop
    public GameObject ironPrefab;
    private ParticleSystem ironParticle;

    // CoalDrop
    public GameObject coalPrefab;
    private ParticleSystem coalParticle;

    // SulfurDrop
    public GameObject sulfurPrefab;
    private ParticleSystem sulfurParticle;

    // ClayDrop
    public GameObject clayPrefab;
    private ParticleSystem clayParticle;

    // ShotFromGun
    public Vector3SO gunPosition;
    public GameObject pistolShotPrefab;
    private ParticleSystem pistolShotParticle;
    public GameObject rifleShotPrefab;
    private ParticleSystem rifleShotParticle;

    // LvlUpEffect
    public Vector3SO playerPosition;
    public GameObject lvlUpParticlePrefab;
    private GameObject lvlUpParticleInGame;
    /// <summary>
    /// The level-up prefab holds several systems, and all of them are played together.
    /// </summary>
    private ParticleSystem[] lvlUpParticles;

    // BuildingParticle
    public Vector3SO buildingPosition;
    public GameObject buildingParticle;
    private ParticleSystem buildingParticle1;
    /// <summary>
    /// Taken as the first two systems found in the building prefab's hierarchy, so that prefab
    /// needs at least two or OnEnable throws an index error.
    /// </summary>
    private ParticleSystem buildingParticle2;

    /// <summary>
    /// Every Play method uses references set here, so PlayParticle must not be called before this
    /// component has been enabled.
    /// </summary>
    private void OnEnable()
    {
        // GetComponent looks only at each instance's root, so every single-effect prefab needs a
        // ParticleSystem on its root object.
        bloodParticle = Instantiate(bloodParticlePrefab, transform).GetComponent<ParticleSystem>();
        hillParticle = Instantiate(hillParticlePrefab, transform).GetComponent<ParticleSystem>();
        speedUpParticle = Instantiate(speedEnemiesPrefab, transform).GetComponent<ParticleSystem>();
        hillEnemiesParticle = Instantiate(hillEnemiesPrefab, transform).GetComponent<ParticleSystem>();

        collectedParticle = Instantiate(collectedPrefab, transform).GetComponent<ParticleSystem>();
        palmDripParticle = Instantiate(palDripPrefab, transform).GetComponent<ParticleSystem>();
        pineDripParticle = Instantiate(pineDripPrefab, transform).GetComponent<ParticleSystem>();
        stoneParticle = Instantiate(stonePrefab, transform).GetComponent<ParticleSystem>();
        ironParticle = Instantiate(ironPrefab, transform).GetComponent<ParticleSystem>();
        coalParticle = Instantiate(coalPrefab, transform).GetComponent<ParticleSystem>();
        sulfurParticle = Instantiate(sulfurPrefab, transform).GetComponent<ParticleSystem>();
        clayParticle = Instantiate(clayPrefab, transform).GetComponent<ParticleSystem>();

        // Kept as a GameObject so LevelUP can move the root and carry all child systems with it.
        lvlUpParticleInGame = Instantiate(lvlUpParticlePrefab, transform);
        lvlUpParticles = lvlUpParticleInGame.GetComponentsInChildren<ParticleSystem>();

        pistolShotParticle = Instantiate(pistolShotPrefab, transform).GetComponent<ParticleSystem>();
        rifleShotParticle = Instantiate(rifleShotPrefab, transform).GetComponent<ParticleSystem>();

        // GetComponentsInChildren includes the root and searches depth-first, which sets which
        // systems land at index 0 and 1.
        ParticleSystem[] allParticleSystems = Instantiate(buildingParticle, transform).GetComponentsInChildren<ParticleSystem>();
        buildingParticle1 = allParticleSystems[0];
        buildingParticle2 = allParticleSystems[1];
    }

    public void PlayParticle() 
    {      
        switch (conreteParticleType)
        {
            case ParticleType.Blood:
                PlayBloodParticle();
                break;
            case ParticleType.Hill:
                PlayHillParticle();
                break;
            case ParticleType.SpeedIncrease:
                SpeedUpParticle();
                break;
            case ParticleType.ShamanHill:
                HillEnemiesParticle();
                break;
            case ParticleType.ResouceCollected:
                ResourceCollected();
                break;
            case ParticleType.CollectPalm:
                CollectPalm();
                break;
            case ParticleType.CollectPine:
                CollectPine();
                break;
            case ParticleType.CollectStone:
                CollectStone();
                break;
            case ParticleType.CollectSulfur:
                CollectSulfur();
                break;
            case ParticleType.CollectIron:
                CollectIron();
                break;
            case ParticleType.CollectClay:
                CollectClay();
                break;
            case ParticleType.CollectCoal:
                CollectCoal();
                break;
            case ParticleType.PlayerLvlUp:
                LevelUP();
                break;
            case ParticleType.PlayerPistolShot:
                PistolShot();
                break;
            case ParticleType.PlayerRifleShot:
                RifleShot();
                break;
            case ParticleType.BuildingPlace:
                BuildingParticle();
                break;      
            default:
                break;
        }
    }

    private void PistolShot() 
    {
        pistolShotParticle.transform.position = gunPosition.value;
        // The shot effect takes the player's facing, so its direction matches where the player
        // points.
        pistolShotParticle.transform.rotation = playerStatsSO.playerManager.gameObject.transform.rotation;
        pistolShotParticle.Play();
    }

    private void BuildingParticle() 
    {
        // Moves the shared parent so both building systems are positioned at once; the second is
        // only played, not moved.
        buildingParticle1.transform.parent.position = buildingPosition.value; 
        buildingParticle1.Play();        
        buildingParticle2.Play();    
    }

    private void RifleShot() 
    {
        rifleShotParticle.transform.position = gunPosition.value;     
        rifleShotParticle.transform.rotation = playerStatsSO.playerManager.gameObject.transform.rotation;
        rifleShotParticle.Play();    
    }

    private void LevelUP() 
    {
        lvlUpParticleInGame.transform.position = playerPosition.value;
        // Plays every system found under the level-up instance, not only the first.
        for (int i = 0; i < lvlUpParticles.Length; i++)
        {
            lvlUpParticles[i].Play();
        }
    }

    private void PlayBloodParticle() 
    {
        bloodParticle.transform.position = emitPosition.value;
        bloodParticle.Play();   
    }

    private void PlayHillParticle()
    {
        hillParticle.transform.position = hillPosition.value; ;
        hillParticle.Play();
    }

    private void SpeedUpParticle()
    {
        speedUpParticle.transform.position = enemySpeedIncreasePosition.value;
       
        // Unity's shape module writes through to the particle system, so setting properties on
        // this local value changes the effect.
        var shape = speedUpParticle.shape;
        shape.enabled = true;
        // The radius is read from the FloatSO on every play, so a changed value applies the next
        // time the effect plays.
        shape.radius = speedUpRadius.value;
        speedUpParticle.Play();
    }

    private void HillEnemiesParticle()
    {
        hillEnemiesParticle.transform.position = hillEnemyPosition.value;

        var shape = hillEnemiesParticle.shape;
        shape.enabled = true;
        // Same pattern as SpeedUpParticle, but the radius comes from hillRadius.
        shape.radius = hillRadius.value;

        hillEnemiesParticle.Play();
    }

    // Resource Detect Particle
    private void ResourceCollected()
    {
        // Uses resourceCollectedPosition, unlike the material drops below.
        collectedParticle.transform.position = resourceCollectedPosition.value;
        collectedParticle.Play();
    }

    private void CollectPalm()
    {
        // All material drop effects share resourceCollectPosition, so only the most recently
        // written position is used.
        palmDripParticle.transform.position = resourceCollectPosition.value;       
        palmDripParticle.Play();
    }

    private void CollectPine()
    {
        pineDripParticle.transform.position = resourceCollectPosition.value;
        pineDripParticle.Play();
    }

    private void CollectStone()
    {
        stoneParticle.transform.position = resourceCollectPosition.value;
        stoneParticle.Play();
    }

    private void CollectIron()
    {
        ironParticle.transform.position = resourceCollectPosition.value;
        ironParticle.Play();
    }

    private void CollectCoal()
    {
        coalParticle.transform.position = resourceCollectPosition.value;
        coalParticle.Play();
    }

    private void CollectSulfur()
    {
        sulfurParticle.transform.position = resourceCollectPosition.value;
        sulfurParticle.Play();
    }

    private void CollectClay()
    {
        clayParticle.transform.position = resourceCollectPosition.value;
        clayParticle.Play();
    }
}
