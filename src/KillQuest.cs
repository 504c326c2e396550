using UnityEngine;

/// <summary>
/// Done by killing enemies of this kind.
/// </summary>
public class KillQuest : Quest
{
    public EnemyType enemy;
}
