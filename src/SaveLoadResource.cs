/*
 * Stores and reads a DateTime in PlayerPrefs as a JsonDateTime JSON string under a given key. The
 * loaders differ only in what they return when nothing is saved and in whether they report that a
 * save was found.
 */
using System;
using UnityEngine;

public class SaveLoadResource
{
    public void SaveResourceTimer(string resourceName, DateTime dateTime)
    {
        string jsonTime = JsonUtility.ToJson((JsonDateTime)dateTime);
        
        PlayerPrefs.SetString(resourceName, jsonTime);

        
    }

    public DateTime LoadResourceTimer (string resourceName, TimeSpan timeSpan)
    {
        // With nothing saved, returns now minus timeSpan, so the elapsed time already equals the
        // span; for 1.5 s that is 1.5 s ago.
        if (PlayerPrefs.GetString(resourceName, string.Empty) == string.Empty)
        {
            return DateTime.Now - timeSpan;
        }
        DateTime time = (DateTime)JsonUtility.FromJson<JsonDateTime>(PlayerPrefs.GetString(resourceName, string.Empty));

        return time;
    }
    public DateTime LoadResourceTimer(string resourceName, TimeSpan timeSpan, ref bool _isSaved)
    {
        if (PlayerPrefs.GetString(resourceName, string.Empty) == string.Empty)
        {
            return DateTime.Now - timeSpan;
        }
        DateTime time = (DateTime)JsonUtility.FromJson<JsonDateTime>(PlayerPrefs.GetString(resourceName, string.Empty));
        // Only ever set to true, never back to false, so the caller's flag stays set after a later
        // miss.
        _isSaved = true;

        return time;
    }

    public DateTime LoadResourceTimer(string resourceName)
    {
        if (PlayerPrefs.GetString(resourceName, string.Empty) == string.Empty)
        {
            // With nothing saved, returns now, so the elapsed time starts at zero.
            return DateTime.Now;
        }
        DateTime time = (DateTime)JsonUtility.FromJson<JsonDateTime>(PlayerPrefs.GetString(resourceName, string.Empty));

        return time;
    }
}
