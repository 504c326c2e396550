/// <summary>
/// Where an item waiting in the cloud storage came from.
/// </summary>
public enum CloudItemType
{
    GoldPurchase,
    MoneyPurchase,
    BoxOpen,
    CraftItem,
    QuestComplete
}
