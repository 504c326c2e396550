/// <summary>
/// The player's class.
/// </summary>
public enum PlayerClass
{
    Pirate,
    Inventor,
    Sailor
}
