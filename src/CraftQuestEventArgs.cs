/// <summary>
/// Event args for crafting items, carrying the item ID.
/// </summary>
public class CraftQuestEventArgs : QuestEventArgs
{
    public int itemID;

    public CraftQuestEventArgs(int value, QuestType questType, int itemID) : base(value, questType)
    {
        this.itemID = itemID;
    }
}
