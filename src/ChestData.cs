using System;

/// <summary>
/// How many chests of one reward the player holds.
/// </summary>
[Serializable]
public class ChestData
{
    public int count;
    public int rewardId;

    public ChestData(int count, int rewardId)
    {
        this.count = count;
        this.rewardId = rewardId;
    }
}
