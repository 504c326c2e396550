using UnityEngine;

/// <summary>
/// Done by speaking with this speaker.
/// </summary>
public class SpeakQuest : Quest
{
    public Speaker speaker;
}
