/// <summary>
/// The player's attack animation set, chosen by the equipped weapon.
/// </summary>
public enum AttackAnimation
{
    Hand,
    Bow,
    Pistolet,
    Rifle,
    Spear,
    Sword,
    SpearAndShield,
    SwordAndShield
}
