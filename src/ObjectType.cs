/// <summary>
/// Analytics label: the kind of object an event is about.
/// </summary>
public enum ObjectType
{
    source,
    enemy
}
