/*
 * Keeps the player's diary as a list of note IDs with read state, loaded from the json field and
 * extended by AddNote. Count changes go out through three static events carrying the unread-note
 * count, the done-quest flag as 0 or 1, and their sum. Each Invoke method recomputes its own count
 * and also refreshes the combined event. A newly added note also advances the plot sequence
 * controller and raises the new-note game event.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Diary/PlayerDiary", fileName = "PlayerDiary")]
public class PlayerDiary : ScriptableObject
{
    public string json;
    public GameEvent getNewNoteEvent;
    public Diary playerDiary = new Diary();
    public DiaryNote lastNote;
    public PlotSequenceController plotSeequenceController;

    public delegate void DiaryPower(int count);

    /// <summary>
    /// The events are static, so subscribers get counts from whichever PlayerDiary asset raises
    /// them.
    /// </summary>
    public static event DiaryPower OnDiaryItemChange;
    public static event DiaryPower OnDiaryAndQuestsItemChange;
    public static event DiaryPower OnQuestsItemChange;

    public int unreadNotes;

    public void Load()
    {
        playerDiary.diaryNotes.Clear();
        playerDiary = JsonUtility.FromJson<Diary>(json);
        // If parsing yields null, an empty Diary is used, so later code always has a note list to
        // work with.
        if (playerDiary == null)
            playerDiary = new Diary();
        InvokeNoteCountCange();
        InvokeQuestsAndNotesCountCange();
        InvokeQuestsCountCange();
    }

    public void AddNote(DiaryNote _diaryNote)
    {
        // A note whose ID is already in the diary is ignored, but the unread count is still
        // broadcast again.
        if (playerDiary.diaryNotes.Find((DiaryNote someNote) => someNote.noteID == _diaryNote.noteID) == null)
        {
            playerDiary.diaryNotes.Add(_diaryNote);
            lastNote = _diaryNote;
            plotSeequenceController.UpdateSeequences(_diaryNote.noteID);
            plotSeequenceController.OnEventCall(this, new FindDairyNoteEventArgs(1, QuestType.FindDairy, _diaryNote.noteID));
            getNewNoteEvent.Raise();
        }
        InvokeNoteCountCange();
    }

    public void ReadNote(int _id)
    {
        DiaryNote note = playerDiary.diaryNotes.Find((DiaryNote someNote) => someNote.noteID == _id);
        if (note != null)
        {
            note.noteState = NoteState.Read;
            InvokeNoteCountCange();
        }


    }

    public void HideNote(int _id)
    {
        DiaryNote note = playerDiary.diaryNotes.Find((DiaryNote someNote) => someNote.noteID == _id);
        if (note != null)
        {
            note.noteState = NoteState.Hidden;
        }
    }

    private int CalculateUnread()
    {
        // Recounts from scratch and caches the result in unreadNotes; only New notes count, so
        // Read and Hidden notes are left out.
        unreadNotes = 0;
        for (int i = 0; i < playerDiary.diaryNotes.Count; i++)
            if (playerDiary.diaryNotes[i].noteState == NoteState.New)
                unreadNotes++;

        return unreadNotes;
    }

    private int CalculateQuests()
    {
        if (plotSeequenceController == null)
            return 0;

        // The result is at most 1, and the current quest adds it only when it is done.
        return plotSeequenceController.currentQuest.IsDone ? 1 : 0;
    }

    private int CalculateQuestsAndNotes()
    {
        // With two New notes and a done quest, this returns 1 + 2 = 3.
        return CalculateQuests() + CalculateUnread();
    }

    public void InvokeNoteCountCange()
    {
        if (OnDiaryItemChange != null)
            OnDiaryItemChange(CalculateUnread());

        InvokeQuestsAndNotesCountCange();
    }

    public void InvokeQuestsAndNotesCountCange()
    {
        if (OnDiaryAndQuestsItemChange != null)
            OnDiaryAndQuestsItemChange(CalculateQuestsAndNotes());
    }

    public void InvokeQuestsCountCange()
    {
        if (OnQuestsItemChange != null)
            OnQuestsItemChange(CalculateQuests());
        InvokeQuestsAndNotesCountCange();
    }

}

[System.Serializable]
public class DiaryNote
{
    public int noteID;
    public NoteState noteState;
    public NoteType noteType;
    public DiaryNote(int _noteID, NoteState _noteState = NoteState.New, NoteType _noteType = NoteType.Normal)
    {
        noteID = _noteID;
        noteState = _noteState;
        noteType = _noteType;
    }
}
