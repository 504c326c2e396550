/// <summary>
/// Type of a stored PlayerPrefs record. Stored as a number on the server, so the order is fixed.
/// </summary>
public enum PrefType
{
    Int,
    Float,
    String
}
