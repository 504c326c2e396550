using System;

/// <summary>
/// Event args carrying the slot an item comes from.
/// </summary>
public class SlotEventArgs : EventArgs
{
    public InventorySlot Slot;

    public SlotEventArgs(InventorySlot slot)
    {
        Slot = slot;
    }
}
