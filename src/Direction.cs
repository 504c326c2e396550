/// <summary>
/// Facing of a ship building; each step is a further 90 degrees.
/// </summary>
public enum Direction
{
    Norht,
    East,
    South,
    West
}
