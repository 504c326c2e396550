/// <summary>
/// Kind of quest event carried by QuestEventArgs.
/// </summary>
public enum QuestType
{
    Collect,
    Kill,
    Craft,
    Learn,
    Build,
    Restore,
    OpenCrate,
    Speak,
    FindDairy
}
