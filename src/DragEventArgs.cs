using System;

/// <summary>
/// Event args for a drag: true when it begins, false when it ends.
/// </summary>
public class DragEventArgs : EventArgs
{
    public bool isBegin;

    public DragEventArgs(bool isBegin)
    {
        this.isBegin = isBegin;
    }
}
