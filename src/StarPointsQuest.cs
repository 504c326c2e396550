/*
 * A quest type with no fields of its own, assigned to the separate star slot.
 */
using UnityEngine;
[System.Serializable]
public class StarPointsQuest : Quest
{
    public StarPointsQuest()
    {

    }
}
