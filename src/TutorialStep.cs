/// <summary>
/// Tutorial steps in play order. Single bits: the next step is the value shifted left by one,
/// and the saved progress is a mask of finished steps.
/// </summary>
public enum TutorialStep
{
    HighlightJoystick = 1 << 0,
    HighlightTakeButton = 1 << 1,
    HighlightTakeAllButton = 1 << 2,
    HighlightInventoryButton = 1 << 3,
    HighlightEquipButton1 = 1 << 4,
    HighlightEquipButton2 = 1 << 5,
    HighlightEquipButton3 = 1 << 6,
    HighlightEquipButton4 = 1 << 7,
    HighlightLearnButton = 1 << 8,
    HighlightQuestButton = 1 << 9,
    HighlightQuest = 1 << 10,
    HighlightShopButton = 1 << 11,
    HighlightOpenUseKey = 1 << 12,
    HighlightCraftButtonInMenu = 1 << 13,
    HighlightLearn = 1 << 14
}
