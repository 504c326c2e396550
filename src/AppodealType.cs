/// <summary>
/// What a rewarded advert is shown for.
/// </summary>
public enum AppodealType
{
    None,
    Travel,
    Building,
    Craft,
    LootBox,
    GoldCoin,
    EnergyPoint,
    PlayerDie
}
