/// <summary>
/// Progress of one of the player's technologies, in order. A technology is Studied once paid
/// for and Built once placed; the learn button is open only below Learned.
/// </summary>
public enum TechnologyState
{
    None,
    Learned,
    Studied,
    Built
}
