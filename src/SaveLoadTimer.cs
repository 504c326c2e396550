/*
 * Stores and restores a DateTime in PlayerPrefs as JSON, converting it through JsonDateTime. The
 * key is the timer name plus a fixed suffix.
 */
using System;
using UnityEngine;

public class SaveLoadTimer
{
    private string TimerKeyPostfix = "_timer";

    public void SaveTimer(string timerName, DateTime dateTime)
    {
        string jsonDateTime = JsonUtility.ToJson((JsonDateTime) dateTime);
        PlayerPrefs.SetString(timerName + TimerKeyPostfix, jsonDateTime);
    }

    public DateTime LoadTimer(string timerName, TimeSpan timeSpan)
    {
        // A missing or empty entry returns the current time minus timeSpan, so an unsaved timer
        // reads as started that long ago.
        if (PlayerPrefs.GetString(timerName + TimerKeyPostfix, string.Empty) == string.Empty)
        {
            return DateTime.Now - timeSpan;
        }

        DateTime dateTime =
        JsonUtility.FromJson<JsonDateTime>(
            PlayerPrefs.GetString(timerName + TimerKeyPostfix, string.Empty));

        return dateTime;
    }
}
