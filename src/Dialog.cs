using System;
using System.Collections.Generic;

/// <summary>
/// The phrases said around a quest.
/// </summary>
[Serializable]
public class Dialog
{
    public int questID;
    public List<Phrase> phrases = new List<Phrase>();
}
