/// <summary>
/// Rarity of a reward chest.
/// </summary>
public enum RewardChestType
{
    CommonBox,
    RareBox,
    EpicBox,
    LegendaryBox
}
