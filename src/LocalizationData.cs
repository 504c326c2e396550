using System;

/// <summary>
/// One language's texts as read from its JSON file.
/// </summary>
[Serializable]
public class LocalizationData
{
    public LocalizationItem[] localizationItems;
}

/// <summary>
/// One localized entry: the key, its name and its description.
/// </summary>
[Serializable]
public class LocalizationItem
{
    public string key;
    public string name;
    public string description;
}
