/// <summary>
/// Kind of on-screen notice.
/// </summary>
public enum NotificationType
{
    /// <summary>
    /// NotificationEventListener passes one of these values, along with the message, to
    /// NotificationSystem; Deffoult is 0, so an unset field holds it.
    /// </summary>
    Deffoult,
    NoInstrument,
    Collecting,
    NoSpaceInInventory,
    NewLevel,
    LowLevelParameter,
    DamageFromParameter,
    WeaponBroke,
    ArmorBroke,
    AmmoIsOver,
    CollectTechCoin,
    TechCoinNotCollected,
    CompleteQuest,
    NoAmmo,
    EndBuilding,
    EndCraft,
    NoSpaceAutoLoot,
    NoRightResourcesAutoLoot
}
