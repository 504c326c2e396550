/// <summary>
/// Analytics label: where a building stands.
/// </summary>
public enum BuildingLocation
{
    ship,
    island
}
