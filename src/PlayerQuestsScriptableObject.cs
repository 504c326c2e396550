using UnityEngine;

/// <summary>
/// Holds the quest panel, the plot sequence controller and the player's quests for whoever needs
/// them.
/// </summary>
[CreateAssetMenu]
public class PlayerQuestsScriptableObject : ScriptableObject
{
    public QuestsControllerDisplayer displayer;
    public PlotSequenceController sequenceController;
    public PlayerQuestsController playerQuests;
}
