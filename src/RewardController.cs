using System;

/// <summary>
/// How many chests of one reward the player holds.
/// </summary>
[Serializable]
public class RewardController
{
    public int count;
    public RewardContainter reward;
}
