using System;

/// <summary>
/// One saved quest slot: the quest's ID and the slot's JSON.
/// </summary>
[Serializable]
public class QuestControllerData
{
    public int questID;
    public string questControllerData;
}
