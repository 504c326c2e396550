using UnityEngine;

/// <summary>
/// A quest definition (an asset): its ID, how much is to be done, the star points and reward it
/// gives, and the player level it belongs to. Its name is the asset's name.
/// </summary>
public class Quest : ScriptableObject
{
    public int questID;
    public int countToDo;
    public int starPoints;
    public int rewardID;
    public int level;
}
