/// <summary>
/// Enemy kinds. Each name is also the prefab name under Resources "EnemiesPrefabs/".
/// </summary>
public enum EnemyType
{
    Crab,
    Snake,
    Boar,
    Wolf,
    Skeleton
}
