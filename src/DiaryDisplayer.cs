/*
 * Builds the diary panel. ShowDiary switches to the letters tab, replaces the list with one
 * collapsed note per entry in the player's diary and opens the first one. Each spawned
 * DiaryNoteDisplayer finds this component among its parents and calls SetActive when it opens,
 * which closes every other note's highlight. Subject texts come from the storage catalogue through
 * localization.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiaryDisplayer : MonoBehaviour
{
    public DiaryStorage diaryStorage;
    public PlayerDiary playerDiary;
    public LocalizationDictionary localization;
    
    public Transform diaryContainer;
    public GameObject collapsedNote;
    private GameObject noteObject;
    private DiaryNoteDisplayer noteDisplayer;
    
    [HideInInspector]
    public Transform calledNote;

    public Text subjectText;
    public Text noteText;

    public Transform lettersContainer;
    public Transform letterContent;
    public Transform questContainer;
    public Transform questContent;

    public Transform letterHighlighte;
    public Transform questHighlighte;

    public void ShowDiary()
    {
        lettersContainer.gameObject.SetActive(true);
        letterContent.gameObject.SetActive(true);
        letterHighlighte.gameObject.SetActive(true);
        questContainer.gameObject.SetActive(false);
        questContent.gameObject.SetActive(false);
        questHighlighte.gameObject.SetActive(false);

        // Old entries are removed first so that repeated calls do not list a note twice.
        foreach (Transform child in diaryContainer)
        {
            Destroy(child.gameObject);
        }

        DiaryNoteDisplayer firstNote = null;
        for (int i = 0; i < playerDiary.playerDiary.diaryNotes.Count; i++)
        {
            noteObject = Instantiate(collapsedNote, diaryContainer);
            noteDisplayer = noteObject.GetComponent<DiaryNoteDisplayer>();
            noteDisplayer.noteID = playerDiary.playerDiary.diaryNotes[i].noteID;
            if (playerDiary.playerDiary.diaryNotes[i].noteState == NoteState.Read)
                noteDisplayer.isReaded = true;
            
            // The dictionary indexer throws if this note ID is missing from the storage catalogue.
            noteDisplayer.subjectText.text = localization.GetLocalizedValueName(diaryStorage.diaryDictionary[noteDisplayer.noteID].noteSubject, "not localized");
            if (i == 0)
                firstNote = noteDisplayer;
        }
        // The count check keeps firstNote from being null when the diary is empty.
        if (playerDiary.playerDiary.diaryNotes.Count > 0)
            firstNote.OpenNote();
    }


    public void SetActive(int _id)
    {
        foreach (Transform child in diaryContainer)
        {
            DiaryNoteDisplayer note = child.gameObject.GetComponent<DiaryNoteDisplayer>();
            if (_id != note.noteID)
                note.CloseNote();
        }
    }


}
