/// <summary>
/// State of a craft queue slot.
/// </summary>
public enum ItemInQueueType
{
    Available,
    Ready,
    InProgress,
    Unavailable
}
