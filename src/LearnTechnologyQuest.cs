using UnityEngine;

/// <summary>
/// Done by learning the technology with this id.
/// </summary>
public class LearnTechnologyQuest : Quest
{
    public int technologyID;
}
