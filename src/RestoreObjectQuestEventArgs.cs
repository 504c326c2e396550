/// <summary>
/// Event args for restoring an object, carrying its key.
/// </summary>
public class RestoreObjectQuestEventArgs : QuestEventArgs
{
    public string ObjectName;

    public RestoreObjectQuestEventArgs(int value, QuestType questType, string ObjectName) : base(value, questType)
    {
        this.ObjectName = ObjectName;
    }
}
