/*
 * Holds the diary note catalogue keyed by note ID, which Load rebuilds from JSON. The JSON maps to
 * DiaryStorageList, and each DiaryStorageNote becomes a DiaryInfo of subject and image stored
 * under its ID; the diary display code looks subjects up here by ID.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Diary/DiaryStorage", fileName = "DiaryStorage")]
public class DiaryStorage : ScriptableObject
{
    public Dictionary<int, DiaryInfo> diaryDictionary = new Dictionary<int, DiaryInfo>();

    public void Load(string _json)
    {
        // Clearing first means a reload replaces the catalogue rather than merging into it.
        diaryDictionary.Clear();
        DiaryStorageList diaryStorageLoad = JsonUtility.FromJson<DiaryStorageList>(_json);
        PlayerPrefs.SetString("diary_storage", JsonUtility.ToJson(diaryStorageLoad));
        if (diaryStorageLoad != null)
            for (int i = 0; i < diaryStorageLoad.storageNotes.Count; i++)
            {
                // A duplicate ID makes Add throw ArgumentException, which is logged, so the first
                // entry for that ID is kept.
                try
                {
                    diaryDictionary.Add(diaryStorageLoad.storageNotes[i].noteID, new DiaryInfo(diaryStorageLoad.storageNotes[i].noteSubject, diaryStorageLoad.storageNotes[i].noteImage));
                }
                catch (System.ArgumentException)
                {
                    Debug.LogError("An element with that key already exists.");
                }
            }
    }
}

[System.Serializable]
public class DiaryInfo
{
    public string noteSubject;
    public string noteIcon;
    public DiaryInfo(string _subj, string _icon)
    {
        noteSubject = _subj;
        noteIcon = _icon;
    }
}

[System.Serializable]
public class DiaryStorageNote
{
    public int noteID;
    public string noteSubject;
    public string noteImage;

    public DiaryStorageNote(int _id, string _subj)
    {
        noteID = _id;
        noteSubject = _subj;
    }

}

[System.Serializable]
public class DiaryStorageList
{
    public List<DiaryStorageNote> storageNotes = new List<DiaryStorageNote>();
}
