/// <summary>
/// Languages of the texts. Named as SystemLanguage names them; 0-based and contiguous,
/// because the settings dropdown index is cast to this enum.
/// </summary>
public enum Languages
{
    English,
    Russian
}
