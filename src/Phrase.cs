using System;

/// <summary>
/// One line of a dialog: who says it and the localization key of the text.
/// </summary>
[Serializable]
public class Phrase
{
    public Speaker speaker;
    public string phrase;
}
