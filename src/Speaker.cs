/// <summary>
/// Who says a dialog phrase.
/// </summary>
public enum Speaker
{
    Player,
    Parrot,
    Journal,
    Jack
}
