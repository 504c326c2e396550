/*
 * Collects log entries in a serializable list and hands them out as JSON. GetLog serializes the
 * list and then empties it, so each call returns only the lines added since the previous call;
 * OnEnable empties it too, so entries do not carry over when the asset is enabled again.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Additional/Create LogStorage", fileName = "LogStorage")]
public class LogStorage : ScriptableObject
{
    public LogStringsList logList;
    /// <summary>
    /// Holds the JSON produced by the latest GetLog call.
    /// </summary>
    private string jsonString;

    public void OnEnable()
    {
        ClearLog();
    }

    public void AddLogLine(string _logType, string _logTime, string _logCondition, string _logTrace)
    {
        var logString = new LogString(_logType,_logTime,_logCondition,_logTrace);
        logList.logStrings.Add(logString);
    }

    public string GetLog()
    {
        jsonString = string.Empty;
        jsonString = JsonUtility.ToJson(logList);
        ClearLog();
        return jsonString;
    }

    public void ClearLog()
    {
        logList.logStrings.Clear();
    }
}

[System.Serializable]
public class LogString
{
    public string logType;
    public string logTime;
    public string logCondition;
    public string logTrace;

    public LogString(string _logType,string _logTime, string _logCondition,string _logTrace)
    {
        logType = _logType;
        logTime = _logTime;
        logCondition = _logCondition;
        logTrace = _logTrace;
    }
}

[System.Serializable]
public class LogStringsList
{
    public string localID;
    public List<LogString> logStrings = new List<LogString>();
}
