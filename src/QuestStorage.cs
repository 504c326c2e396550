using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quest definitions. Each quest is kept as its type name, its name and its JSON, so the
/// subclasses of Quest (collect, kill, craft, star points ...) come back as the same subclass on
/// load.
/// </summary>
[CreateAssetMenu()]
public class QuestStorage : ScriptableObject
{
    [System.Serializable]
    public struct QuestData
    {
        public string Type;
        public string Name;
        public string Data;

        public bool IsValid()
        {
            return (!string.IsNullOrEmpty(Type) && !string.IsNullOrEmpty(Data));
        }
    }

    public List<Quest> quests = new List<Quest>();
    public List<QuestData> QuestsDataList = new List<QuestData>();

    /// <summary>
    /// Rebuilds quests from the saved entries, skipping any with an empty type or data. Each call
    /// makes new Quest objects; a quest's name is the entry's Name, as an asset's name would be.
    /// </summary>
    public void LoadData()
    {
        quests = new List<Quest>();
        foreach (QuestData questData in QuestsDataList)
        {
            if (questData.IsValid())
            {
                Type type = Type.GetType(questData.Type);
                Quest quest = (Quest)ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(questData.Data, quest);
                quest.name = questData.Name;
                quests.Add(quest);
            }
        }
    }
}
