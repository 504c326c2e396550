/// <summary>
/// Which question the pop-up is asking.
/// </summary>
public enum PopUpState
{
    DeleteConfirm,
    SpendBuildingConfirm,
    SpendCraftConfirm,
    NoSpace,
    EnergyGet,
    TechCoinGet,
    BuyCraftSlot,
    BuyChestSlots,
    ExitButton,
    ChangeQuestForFree,
    GoldGet,
    ChangeQuestForCoins,
    AddGoogleID,
    RemoveGoogleID,
    DeleteBuild,
    LowLevel,
    UpgradeWorkbench
}
