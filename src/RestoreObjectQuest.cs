using UnityEngine;

/// <summary>
/// Done by restoring the object with this key.
/// </summary>
public class RestoreObjectQuest : Quest
{
    public string objectToRestore;
}
