using System;

/// <summary>
/// Event args carrying how many reward chests the player holds.
/// </summary>
public class ChestCountEventArgs : EventArgs
{
    public int count;
}
