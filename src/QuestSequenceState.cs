/// <summary>
/// State of a plot quest sequence.
/// </summary>
public enum QuestSequenceState
{
    Closed,
    Opened,
    Done
}
