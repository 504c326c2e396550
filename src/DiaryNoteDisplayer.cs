/*
 * Handles one collapsed entry in the diary list. It shows read or unread styling. When opened, it
 * fills the parent DiaryDisplayer's subject and body texts, marks the note read in the player
 * diary, highlights itself and asks the parent to close the other notes.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiaryNoteDisplayer : MonoBehaviour
{
    public DiaryStorage diaryStorage;
    public PlayerDiary playerDiary;
    public LocalizationDictionary localization;

    public Text subjectText;

    public int noteID;
    public bool isReaded;

    public Image background;
    public Sprite newNoteImg;
    public Sprite oldNoteImg;
    public Transform newDiaryIcon;

    public Transform highLighte;

    private DiaryDisplayer diaryDisplayer;

    public void Awake()
    {
        // The parent is looked up in Awake, so it is known before ShowDiary calls OpenNote on the
        // first note.
        diaryDisplayer = GetComponentInParent<DiaryDisplayer>();
    }

    public void Start()
    {
        // Start runs after ShowDiary has set isReaded, so the first styling already reflects the
        // saved state.
        ControleStatus();
    }

    private void ControleStatus()
    {
        if (isReaded)
        {
            if(newDiaryIcon != null)
                newDiaryIcon.gameObject.SetActive(false);
            background.sprite = oldNoteImg;
        }
        else
        {
            if(newDiaryIcon != null)
                newDiaryIcon.gameObject.SetActive(true);
            background.sprite = newNoteImg;
        }
    }

    public void CloseNote()
    {
        highLighte.gameObject.SetActive(false);
    }

    public void OpenNote()
    {
        isReaded = true;
        // Subject and body both use the note's subject key, once through the name lookup and once
        // through the description lookup.
        diaryDisplayer.subjectText.text = localization.GetLocalizedValueName(diaryStorage.diaryDictionary[noteID].noteSubject, "not localized");
        diaryDisplayer.noteText.text = localization.GetLocalizedValueDescription(diaryStorage.diaryDictionary[noteID].noteSubject, "not localized");
        subjectText.text = localization.GetLocalizedValueName(diaryStorage.diaryDictionary[noteID].noteSubject, "not localized");

        playerDiary.ReadNote(noteID);
        highLighte.gameObject.SetActive(true);
        diaryDisplayer.SetActive(noteID);
        ControleStatus();
    }

}
