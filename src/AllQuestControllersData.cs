using System;
using System.Collections.Generic;

/// <summary>
/// The player's saved quests: the daily slots, the star quest, and whether a quest was replaced.
/// </summary>
[Serializable]
public class AllQuestControllersData
{
    public List<QuestControllerData> questsData;
    public QuestControllerData starQuest;
    public string localID;
    public bool replaced;
}
