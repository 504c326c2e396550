/// <summary>
/// Analytics label: what happened to a reward chest.
/// </summary>
public enum ChestStatus
{
    generate,
    collect,
    open
}
