/// <summary>
/// Tutorial stages in play order. Single bits, tested against the progress mask.
/// </summary>
public enum TutorialStage
{
    Joystick = 1 << 0,
    TakeButton = 1 << 1,
    InventoryItem1 = 1 << 2,
    InventoryItem2 = 1 << 3,
    InventoryItem3 = 1 << 4,
    InventoryItem4 = 1 << 5,
    InventoryNote = 1 << 6,
    QuestPanelQuest = 1 << 7,
    ShopPannelShop = 1 << 8,
    CraftPannel = 1 << 9
}
