/// <summary>
/// Event args for learning or building a technology, carrying its ID.
/// </summary>
public class TechQuestEventArgs : QuestEventArgs
{
    public int techID;

    public TechQuestEventArgs(int value, QuestType questType, int techID) : base(value, questType)
    {
        this.techID = techID;
    }
}
