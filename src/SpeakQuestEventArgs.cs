/// <summary>
/// Event args for speaking with someone, carrying the speaker.
/// </summary>
public class SpeakQuestEventArgs : QuestEventArgs
{
    public Speaker speaker;

    public SpeakQuestEventArgs(int value, QuestType questType, Speaker speaker) : base(value, questType)
    {
        this.speaker = speaker;
    }
}
