using UnityEngine;

/// <summary>
/// Done by building the technology with this id.
/// </summary>
public class BuildTechnologyQuest : Quest
{
    public int technologyID;
}
