/*
 * Runs rewarded video ads through Unity Ads and grants the reward that was asked for. Each public
 * ...Video method stores the pending reward kind in appodealType and then calls ShowRewardedVideo.
 * HandleShowResult acts on that kind only when the video finished, applies it through the cached
 * travel, player or game manager components, then resets it to None. Skipped or failed videos
 * grant nothing and leave the pending kind in place until the next request overwrites it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Advertisements;

public class AppodealManager : MonoBehaviour
{
    /// <summary>
    /// Reward kind waiting for the current video; it must be set before ShowRewardedVideo, because
    /// the result callback reads it.
    /// </summary>
    private AppodealType appodealType;
    PlayerTechnologies playerTechnologies;
    CraftQueueController craftQueueController;
    TravelController travelController;
    PlayerManager playerManager;
    public AllRewardsDisplayer rewardsDisplayer;
    public RouletteDisplayer rouletteDisplayer;

    private string playerTag = "Player";
    public int buildTimeDecrement = 60;
    public int craftTimeDecrement = 60;
    public int travelTimeDecrement = 60;
    public int addCoin = 1;
    public int addEnergyPoint = 25;

    GameManager gameManager;
    string gameManagerTag = "GameManager";

    public string placementId = "rewardedVideo";

    /// <summary>
    /// The lookups run on every enable. An object tagged Player and one tagged GameManager must
    /// exist at that moment, or FindGameObjectWithTag finds nothing and the GetComponent calls
    /// fail.
    /// </summary>
    private void OnEnable()
    {
        GameObject player = GameObject.FindGameObjectWithTag(playerTag);
        playerTechnologies = player.GetComponent<PlayerTechnologies>();
        craftQueueController = player.GetComponent<CraftQueueController>();
        travelController = player.GetComponent<TravelController>();
        playerManager = player.GetComponent<PlayerManager>();
        gameManager = GameObject.FindGameObjectWithTag(gameManagerTag).GetComponent<GameManager>();
    }

    private void ShowRewardedVideo()
    {
        // If the placement has no ad ready, nothing is shown and no result callback is registered,
        // so no reward follows.
        if (Advertisement.IsReady(placementId))
        {
            ShowOptions showOptions = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show(placementId, showOptions);
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            Debug.Log("Video completed - Offer a reward to the player");

            switch (appodealType)
            {
                case AppodealType.None:
                    break;

                case AppodealType.Travel:
                    travelController.ChangeStartTravel(travelTimeDecrement);
                    break;

                case AppodealType.Building:
                    break;

                case AppodealType.Craft:
                    break;

                // A loot box reward either finishes the earned-crates screen or, when that screen
                // is not active, spins the roulette.
                case AppodealType.LootBox:
                    // The earned-crates screen, when it is the one open, asked for this ad.
                    if (rewardsDisplayer != null && rewardsDisplayer.isActiveAndEnabled)
                        rewardsDisplayer.AfterAdWached();
                    else
                        rouletteDisplayer.Spin();
                    break;

                case AppodealType.GoldCoin:
                    playerManager.ChangeGoldCoin(addCoin);
                    break;

                case AppodealType.EnergyPoint:
                    // Passes the negated amount, which is -25 with the default addEnergyPoint.
                    playerManager.ChangePlayerPower(-1 * addEnergyPoint);
                    break;

                case AppodealType.PlayerDie:
                    gameManager.PlayerRebornInSameLoacation();
                    break;


                default:
                    break;
            }

            // Clearing the kind means a later finished video with no new request grants nothing.
            appodealType = AppodealType.None;
        }
        else if (result == ShowResult.Skipped)
        {
            Debug.LogWarning("Video was skipped - Do NOT reward the player");
        }
        else if (result == ShowResult.Failed)
        {
            Debug.LogError("Video failed to show");
        }
    }


    public void TravelVideo()
    {
        appodealType = AppodealType.Travel;
        ShowRewardedVideo();
    }

    public void EnergyVideo()
    {
        appodealType = AppodealType.EnergyPoint;
        ShowRewardedVideo();
    }

    public void BuildingVideo()
    {
        appodealType = AppodealType.Building;
        ShowRewardedVideo();
    }

    public void CraftVideo()
    {
        appodealType = AppodealType.Craft;
        ShowRewardedVideo();
    }

    public void LootBoxVideo()
    {
        appodealType = AppodealType.LootBox;
        ShowRewardedVideo();
    }

    public void CoinVideo()
    {
        appodealType = AppodealType.GoldCoin;
        ShowRewardedVideo();
    }

    public void DieVideo()
    {
        appodealType = AppodealType.PlayerDie;
        ShowRewardedVideo();
    }

}
