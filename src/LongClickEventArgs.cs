using System;

/// <summary>
/// Event args for a long press: true when pressed, false when released.
/// </summary>
public class LongClickEventArgs : EventArgs
{
    public bool pressed;

    public LongClickEventArgs(bool pressed)
    {
        this.pressed = pressed;
    }
}
