using System;

/// <summary>
/// A gameplay event that may advance quests: its kind and the amount.
/// </summary>
public class QuestEventArgs : EventArgs
{
    public int value;
    public QuestType questType;

    public QuestEventArgs(int value, QuestType questType)
    {
        this.value = value;
        this.questType = questType;
    }
}
