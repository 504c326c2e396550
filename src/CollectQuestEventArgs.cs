/// <summary>
/// Event args for collecting items, carrying the item ID.
/// </summary>
public class CollectQuestEventArgs : QuestEventArgs
{
    public int itemID;

    public CollectQuestEventArgs(int value, QuestType questType, int itemID) : base(value, questType)
    {
        this.itemID = itemID;
    }
}
