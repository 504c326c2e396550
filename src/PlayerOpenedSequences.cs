/*
 * Serializable records that pair a sequence ID with its QuestSequenceState, and a list of such
 * records kept per googleID.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class OpenedSequence
{
    public int sequenceID;
    public QuestSequenceState state;
    public OpenedSequence(int seeqID, QuestSequenceState state)
    {
        sequenceID = seeqID;
        this.state = state;
    }
}

[System.Serializable]
public class PlayerOpenedSequences
{
    public string googleID;
    public List<OpenedSequence> openedSeequences;
}
