/// <summary>
/// Raised when the craft queue changes.
/// </summary>
public delegate void QueueChanged();
