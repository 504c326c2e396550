/*
 * Shows the player's chest count on a badge and hides the badge at zero. The handler stays
 * subscribed while the badge is inactive, so a later nonzero count turns it back on. OnEnable asks
 * PlayerRewards to raise the event so the count is refreshed.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
public class ChestCountDisplayer : MonoBehaviour
{
    public PlotQuestsSO plotSO;
    public Text countText;

    private PlayerRewards playerRewards;

    private void Awake()
    {
        playerRewards = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerRewards>();
        playerRewards.onChestRemvoe += Show;
    }

    public void OnEnable()
    {
        playerRewards.OnChestRemove();
    }

    public void Show(object sender, EventArgs args)
    {
        ChestCountEventArgs parsedArgs = args as ChestCountEventArgs;
        if (parsedArgs.count == 0)
        {
            gameObject.SetActive(false);
        }else
        {
            gameObject.SetActive(true);
            countText.text = parsedArgs.count.ToString();
        }
    }
}
