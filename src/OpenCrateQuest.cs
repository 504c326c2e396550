/*
 * A quest type with no fields of its own; OpenCrate events advance it.
 */
using UnityEngine;

public class OpenCrateQuest : Quest
{
    public OpenCrateQuest()
    {

    }
}
