/// <summary>
/// What an enemy is doing.
/// </summary>
public enum StateEnum
{
    Deffault,
    CloseAttack,
    DistanceAttack,
    HillAbillity
}
