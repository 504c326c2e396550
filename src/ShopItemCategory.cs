/// <summary>
/// Shop tab an offer belongs to.
/// </summary>
public enum ShopItemCategory
{
    Equipmant,
    Resource,
    Coin
}
