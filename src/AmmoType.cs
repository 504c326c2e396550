/// <summary>
/// Kind of ammunition a weapon requires and an ammo item provides.
/// </summary>
public enum AmmoType
{
    None,
    Arrow,
    Bullet
}
