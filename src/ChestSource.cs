/// <summary>
/// Analytics label: where a reward chest came from.
/// </summary>
public enum ChestSource
{
    quest
}
