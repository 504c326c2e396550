/*
 * Declares a quest type and matching event arguments that each carry an integer noteID.
 */
using UnityEngine;
public class FindDairyNoteEventArgs : QuestEventArgs
{
    public int noteID;
    public FindDairyNoteEventArgs(int val, QuestType questType, int noteID) : base(val, questType)
    {
        this.noteID = noteID;
    }
}

public class FindDairyNoteQuest : Quest
{
    public int noteID = 0;
}
