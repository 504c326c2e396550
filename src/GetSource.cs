/// <summary>
/// Names where an item came from.
/// </summary>
public delegate string GetSource();
