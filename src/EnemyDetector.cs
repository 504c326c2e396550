/*
 * Tracks the nearest enemy around the player and highlights it. Update counts down a timer and,
 * every requestFrequency seconds, queries an OverlapSphere against the mask layers. The query
 * radius is read once from PlayerManager stats in Start. A target is switched only when another
 * hit is clearly closer. The highlight canvas follows the current enemy every frame, independent
 * of the scan rate. Each scan raises enemyDetectEvent if anything was hit and noEnemyEvent
 * otherwise. Start must run first because it creates the canvas and sets the radius.
 */
using UnityEngine;
using System;

public class EnemyDetector : MonoBehaviour
{
    // Var to init mask for enemies
    [Tooltip("Enemies Mask")]
    public LayerMask mask;

    // How often we want to check enable enemies in radius
    [Range(0.01f, 1f)]
    [Tooltip("How often we want to check enable enemies in radius")]
    public float requestFrequency = 0.01f;

    // Radius where we detecting enemies
    [Tooltip("Radius where we detecting enemies")]
    private float radius;

    // Canvas object with wich we want to hightlight our resource
    [SerializeField]
    [Tooltip("Canvas object with wich we want to hightlight our resource")]
    private EnemyCanvasDisplayer highlightCanvasPrefab;

    // Canvas object with wich we want to hightlight our resource
    [Tooltip("Canvas object with wich we want to hightlight our resource")]
    private EnemyCanvasDisplayer highlightCanvas;

    // Varible to call SetClosest target
    [Tooltip("Varible to call SetClosest target")]
    private float delay;

    // Vatible used for not to jump between two close targets
    [Tooltip("Vatible used for not to jump between two close targets")]
    private float deltaDistance = 0.5f;

    // Current selected enemy
    [Tooltip("Current selected enemy")]
    public Transform currentEnemy;

    /// <summary>
    /// Read only in Start, so a later change to the detect radius in the stats is not picked up.
    /// </summary>
    private PlayerManager playerManager;

    /// <summary>
    /// Raised on every scan that hits something, not only when the target changes, so listeners can
    /// receive it many times per second.
    /// </summary>
    public event EventHandler enemyDetectEvent;
    public event EventHandler noEnemyEvent;

    void Start()
    {
        playerManager = GetComponent<PlayerManager>();
        // The first scan happens one full interval after start.
        delay = requestFrequency;
        highlightCanvas = Instantiate(highlightCanvasPrefab);
        radius = playerManager.currentPlayerStats.playerDetectEnemyRadius;
    }

    void Update()
    {
        // The timer is reset to the full interval instead of carrying over the overshoot, so each
        // period is at least requestFrequency and up to one frame longer.
        delay -= Time.deltaTime;
        if (delay <= 0)
        {
            SetClothestTarget();
            delay = requestFrequency;
        }

        if (currentEnemy != null)
        {
            // Positioning runs every frame, so the highlight keeps up with a moving enemy between
            // scans.
            highlightCanvas.transform.position = currentEnemy.position;
            highlightCanvas.UpdateCircle();
        }
    }

    void SetClothestTarget()
    {
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, radius, mask);

        if (hitColliders != null && hitColliders.Length > 0)
        {
            // The current target stays the starting candidate only while it is active and its
            // layer is still in the mask; otherwise the first hit is used.
            Transform updatedTarget = (currentEnemy == null || currentEnemy.gameObject.activeInHierarchy == false || (mask.value & (1 << currentEnemy.gameObject.layer)) == 0) ? hitColliders[0].transform : currentEnemy;

            for (int i = 0; i < hitColliders.Length; i++)
            {
                // A candidate is replaced only by a hit more than deltaDistance closer. With
                // current at 3.0 and another at 2.7, 2.7 + 0.5 = 3.2 is not below 3.0, so it
                // stays; at 2.4, 2.9 < 3.0 switches.
                if (Vector3.Distance(hitColliders[i].transform.position, transform.position) + deltaDistance < Vector3.Distance(updatedTarget.transform.position, transform.position))
                {
                    updatedTarget = hitColliders[i].transform;
                }
            }

            // Stats are shown immediately when the target changes; UpdateEnemyStats below
            // refreshes them on every scan as well.
            if (currentEnemy != updatedTarget)
            {
                currentEnemy = updatedTarget.transform;
                MobHealth mobHealth = currentEnemy.GetComponent<MobHealth>();
                if (mobHealth != null)
                {
                    mobHealth.DiplayStats();
                }
            }

            highlightCanvas.gameObject.SetActive(true);

            enemyDetectEvent?.Invoke(this, new EventArgs());
            UpdateEnemyStats();
        }
        else
        {
            // Clearing the target stops Update from moving the canvas.
            currentEnemy = null;
            highlightCanvas.gameObject.SetActive(false);
            noEnemyEvent?.Invoke(this, new EventArgs());
        }
    }

    /// <summary>
    /// Public so other code can refresh the displayed stats; does nothing with no target or no
    /// MobHealth on it.
    /// </summary>
    public void UpdateEnemyStats() 
    {
        if (currentEnemy != null)
        {
            MobHealth mobHealth = currentEnemy.GetComponent<MobHealth>();
            if (mobHealth != null)
            {
                mobHealth.DiplayStats();
            }
        }
    }

}
