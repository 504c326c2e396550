/// <summary>
/// Analytics label: what happened to a quest.
/// </summary>
public enum QuestStatus
{
    completed,
    skipped,
    generated
}
