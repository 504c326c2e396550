/*
 * Keeps a serializable list of typed key/value records and copies them into PlayerPrefs, raising
 * PrefsLoaded once all are written. Create starts an empty list for the current id, and Init
 * replaces the list from JSON; both then load every record. AddRecord and RemoveRecord change only
 * the list, so PlayerPrefs sees those changes at the next load.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

[CreateAssetMenu(menuName = "Additional/Create PlayerPrefsStorage", fileName = "PlayerPrefsStorage")]
public class PlayerPrefsStorage : ScriptableObject
{
    public event EventHandler PrefsLoaded;

    public PrefRecordsList recordsList = new PrefRecordsList();

    /// <summary>
    /// Uses delegate equality, so a handler counts as subscribed when the same method on the same
    /// target is in the invocation list.
    /// </summary>
    public bool ContainsDelegateToLoad(Delegate handler)
    {
        if (PrefsLoaded != null)
        {
            foreach (Delegate subscribed in PrefsLoaded.GetInvocationList())
            {
                if (subscribed == handler)
                    return true;
            }
        }
        return false;
    }

    public bool IsUpdated { get; set; }

    public void Create()
    {
        recordsList.localID = GameManager.currentID;
        recordsList.prefRecords = new List<PrefRecord>();
        // With no records this only raises PrefsLoaded.
        LoadAllRecords();
    }

    public void Init(string _json)
    {
        recordsList = JsonUtility.FromJson<PrefRecordsList>(_json);
        LoadAllRecords();
    }

    private void LoadAllRecords()
    {
        for (int i = 0; i < recordsList.prefRecords.Count; i++)
        {
            LoadRecord(recordsList.prefRecords[i]);
        }

        if (PrefsLoaded != null)
        {
            PrefsLoaded(this, new EventArgs());
        }
    }

    /// <summary>
    /// A value that fails to convert is logged and skipped, and the other records still load;
    /// unknown types are ignored.
    /// </summary>
    private void LoadRecord(PrefRecord _prefRecord)
    {
        try
        {
            switch (_prefRecord.prefType)
            {
                case PrefType.Int:
                    PlayerPrefs.SetInt(_prefRecord.prefKey, Convert.ToInt32(_prefRecord.prefValue));
                    break;
                case PrefType.Float:
                    // Float text is written and read in the invariant culture, so it loads the same
                    // under any locale.
                    PlayerPrefs.SetFloat(_prefRecord.prefKey, (float)Convert.ToDouble(_prefRecord.prefValue, CultureInfo.InvariantCulture));
                    break;
                case PrefType.String:
                    PlayerPrefs.SetString(_prefRecord.prefKey, _prefRecord.prefValue);
                    break;
                default:
                    break;
            }
        }
        catch(Exception e)
        {
             Debug.LogError(e.Message);
        }
        
    }
    
    public void AddRecord(PrefRecord _prefRecord)
    {
        // Key and type together identify a record: ("speed", Int) and ("speed", Float) are kept
        // apart, while a second ("speed", Int) only overwrites the stored value.
        PrefRecord record = recordsList.prefRecords.Find(someItem => someItem.prefKey == _prefRecord.prefKey && someItem.prefType == _prefRecord.prefType);
        if (record == null)
        {
            recordsList.prefRecords.Add(_prefRecord);
        }
        else
        {
            record.prefValue = _prefRecord.prefValue;
        }
    }

    public void RemoveRecord(PrefRecord _prefRecord)
    {
        // Only the first record with the same key and type is removed.
        PrefRecord record = recordsList.prefRecords.Find(someRecord => someRecord.prefKey == _prefRecord.prefKey && someRecord.prefType == _prefRecord.prefType);
        if (record != null)
        {
            recordsList.prefRecords.Remove(record);
        }
    }
}

[Serializable]
public class PrefRecord
{
    public PrefType prefType;
    public string prefKey;
    public string prefValue;

    public PrefRecord(PrefType _type, string _key, string _value)
    {
        prefType = _type;
        prefKey = _key;
        prefValue = _value;
    }
    
    /// <summary>
    /// The invariant culture matches the parsing in LoadRecord, so 1.5 is stored as "1.5" under any
    /// locale.
    /// </summary>
    public PrefRecord(PrefType _type, string _key, float _value)
        :this(_type, _key, _value.ToString(CultureInfo.InvariantCulture))
    {
    }
    
    public PrefRecord(PrefType _type, string _key, int _value)
        :this(_type, _key, _value.ToString())
    {
    }
}

[Serializable]
public class PrefRecordsList
{
    public string localID;
    public List<PrefRecord> prefRecords;
}
