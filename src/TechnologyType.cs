/// <summary>
/// Kind of building a technology gives: a chest, the trash, or a workbench kind.
/// </summary>
public enum TechnologyType
{
    None,
    Chest,
    Trash,
    Workbench,
    Forge,
    Kitchen
}
