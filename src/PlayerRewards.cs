using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The reward chests the player has earned and not opened yet, one entry per kind of chest with
/// its count. Loaded from PlayerPrefs "PlayerRewards" (the server's copy, written by
/// GameDownloader, in the form GameUploader sends) and kept there on every change.
/// </summary>
public class PlayerRewards : MonoBehaviour
{
    public RewardsStorage rewardsStorage;
    [HideInInspector]
    public List<RewardController> rewards = new List<RewardController>();

    public event EventHandler onChestRemvoe;

    private string playerRewardsKey = "PlayerRewards";

    private void Awake()
    {
        LoadRewards();
    }

    /// <summary>
    /// Adds one chest of the reward; a reward id the storage does not know is ignored.
    /// </summary>
    public void AddReward(int rewardID)
    {
        RewardController owned = rewards.FirstOrDefault(item => item.reward.id == rewardID);
        if (owned != null)
        {
            owned.count++;
        }
        else
        {
            RewardContainter reward = rewardsStorage.rewards.FirstOrDefault(item => item.id == rewardID);
            if (reward == null)
            {
                return;
            }
            rewards.Add(new RewardController { count = 1, reward = reward });
        }
        SaveRewards();
        OnChestRemove();
    }

    /// <summary>
    /// Takes one chest of the entry (an opened crate); the entry goes once none is left.
    /// </summary>
    public void RemoveReward(RewardController reward)
    {
        reward.count--;
        if (reward.count <= 0)
        {
            rewards.Remove(reward);
        }
        SaveRewards();
        OnChestRemove();
    }

    /// <summary>
    /// Tells the listeners how many chests the player holds in all.
    /// </summary>
    public void OnChestRemove()
    {
        if (onChestRemvoe != null)
        {
            onChestRemvoe(this, new ChestCountEventArgs { count = rewards.Sum(item => item.count) });
        }
    }

    private void LoadRewards()
    {
        rewards = new List<RewardController>();
        string json = PlayerPrefs.GetString(playerRewardsKey, string.Empty);
        if (json == string.Empty)
        {
            return;
        }
        AllChestData data = JsonUtility.FromJson<AllChestData>(json);
        if (data == null || data.allChestDatas == null)
        {
            return;
        }
        foreach (ChestData chest in data.allChestDatas)
        {
            RewardContainter reward = rewardsStorage.rewards.FirstOrDefault(item => item.id == chest.rewardId);
            if (reward != null && chest.count > 0)
            {
                rewards.Add(new RewardController { count = chest.count, reward = reward });
            }
        }
    }

    private void SaveRewards()
    {
        AllChestData data = new AllChestData();
        data.googleID = GameManager.currentID;
        for (int i = 0; i < rewards.Count; i++)
        {
            data.allChestDatas.Add(new ChestData(rewards[i].count, rewards[i].reward.id));
        }
        PlayerPrefs.SetString(playerRewardsKey, JsonUtility.ToJson(data));
    }
}
