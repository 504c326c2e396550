/*
 * Extends QuestControllerData with a localID and the player's opened sequence records.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PlayerPlotSequenceData : QuestControllerData
{
    public string localID;
    public List<OpenedSequence> openedSequences;
}
