using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows floating numbers on a world-space canvas: the damage the player takes and the health it
/// gets back (PlayerManager's dmgEvent and healEvent, DisplayWeapon's heal), and the damage it deals
/// (PlayerAnimationsEvents.onDealDamage). Each number appears over the sender's transform, rises
/// and is removed after its time.
/// </summary>
public class DamageTextEmmiter : MonoBehaviour
{
    public PlayerStatsSO playerStatsSO;
    [Tooltip("Text object copied for every number")]
    public Text textPrefab;
    public Color damageColor = Color.red;
    public Color healColor = Color.green;
    public Color dealDamageColor = Color.white;
    public Vector3 offset = new Vector3(0, 2, 0);
    public float riseSpeed = 1f;
    public float timeToLive = 1f;

    private PlayerManager playerManager;
    private PlayerAnimationsEvents animationsEvents;

    private void Start()
    {
        playerManager = playerStatsSO.playerManager;
        playerManager.dmgEvent += OnPlayerDamaged;
        playerManager.healEvent += OnPlayerHealed;
        animationsEvents = playerManager.GetComponentInChildren<PlayerAnimationsEvents>();
        if (animationsEvents != null)
        {
            animationsEvents.onDealDamage += OnDealDamage;
        }
    }

    private void OnDestroy()
    {
        if (playerManager != null)
        {
            playerManager.dmgEvent -= OnPlayerDamaged;
            playerManager.healEvent -= OnPlayerHealed;
        }
        if (animationsEvents != null)
        {
            animationsEvents.onDealDamage -= OnDealDamage;
        }
    }

    public void OnPlayerDamaged(object sender, EventArgs args)
    {
        Emit(sender, args, "-", damageColor);
    }

    public void OnPlayerHealed(object sender, EventArgs args)
    {
        Emit(sender, args, "+", healColor);
    }

    public void OnDealDamage(object sender, EventArgs args)
    {
        Emit(sender, args, string.Empty, dealDamageColor);
    }

    /// <summary>
    /// A sender that is not a transform (or is gone) shows the number over the player.
    /// </summary>
    private void Emit(object sender, EventArgs args, string sign, Color color)
    {
        TextEmitEventArgs textArgs = args as TextEmitEventArgs;
        if (textArgs == null)
        {
            return;
        }
        Transform target = sender as Transform;
        if (target == null)
        {
            target = playerManager != null ? playerManager.transform : transform;
        }
        Text text = Instantiate(textPrefab, transform);
        text.gameObject.SetActive(true);
        text.text = sign + textArgs.message;
        text.color = color;
        text.transform.position = target.position + offset;
        StartCoroutine(Rise(text));
    }

    private IEnumerator Rise(Text text)
    {
        float timer = 0f;
        while (timer < timeToLive)
        {
            text.transform.position += Vector3.up * riseSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }
        Destroy(text.gameObject);
    }
}
