/// <summary>
/// State of an event location. NewLocation is 0, the PlayerPrefs default.
/// </summary>
public enum IventLocationStatus
{
    NewLocation = 0,
    Hide,
    Show,
    PlayerInLocation
}
