/*
 * Tracks one quest slot: the assigned quest definition and a progress count that is done once it
 * reaches the quest's countToDo.
 */
using UnityEngine;
[System.Serializable]
public class QuestController
{
    public Quest quest;
    public int progress;
    public int ID;

    public QuestController(Quest quest)
    {
        this.progress = 0;
        this.ID = -1;
        this.quest = quest;
    }

    public QuestController()
    {
        this.quest = null;
        this.progress = 0;
        ID = -1;
    }

    public void Draw()
    {
    }

    public void CheckChanges()
    {
    }

    public void CompleteQuest()
    {
        progress = quest.countToDo;
    }

    /// <summary>
    /// Progress above countToDo still counts as done, and an empty slot is never done.
    /// </summary>
    public bool IsDone { get { return quest != null ? quest.countToDo <= progress : false; } }

    public int QuestID { get { return quest == null ? -1 : quest.questID; } }

    public string QuestName { get { return quest == null ? "null" : quest.name; } }

    public void ClearQuest()
    {
        quest = null;
        progress = 0;
    }
}
