/// <summary>
/// What the player is doing.
/// </summary>
public enum PlayerStateEnum
{
    Deffault,
    Attack,
    Collect
}
