using System;

/// <summary>
/// Tools a weapon works as and a resource requires. Flags; 0 means no tool (treated as Hand).
/// </summary>
[Flags]
public enum InstrumentType
{
    Hand = 1 << 0,
    StoneAxe = 1 << 1,
    IronAxe = 1 << 2,
    StonePickaxe = 1 << 3,
    IronPickaxe = 1 << 4,
    StoneHoe = 1 << 5,
    IronHoe = 1 << 6
}
