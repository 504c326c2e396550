/*
 * Asset holding the plot's quest sequences; each has an ID, the diary note ID that opens it, and
 * its quest IDs in play order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Quests/CreateQuestSeequences", fileName = "QuestSequences")]
public class QuestSequences : ScriptableObject
{
    public List<QuestsSequence> questSequences;
}

[Serializable]
public class QuestsSequence
{
    public int ID;
    public int noteID;
    public List<int> questsIDs;
}
