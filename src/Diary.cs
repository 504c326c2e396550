using System;
using System.Collections.Generic;

/// <summary>
/// The player's diary: the notes found so far.
/// </summary>
[Serializable]
public class Diary
{
    public List<DiaryNote> diaryNotes = new List<DiaryNote>();
    public string localID;
}
