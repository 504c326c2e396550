/// <summary>
/// Event args for killing an enemy, carrying its kind.
/// </summary>
public class KillQuestEventArgs : QuestEventArgs
{
    public EnemyType enemyType;

    public KillQuestEventArgs(int value, QuestType questType, EnemyType enemyType) : base(value, questType)
    {
        this.enemyType = enemyType;
    }
}
