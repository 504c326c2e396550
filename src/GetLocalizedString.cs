/// <summary>
/// Gives the localized text for a key.
/// </summary>
public delegate string GetLocalizedString(string key);
