using UnityEngine;
using UnityEngine.UI; // Used when Using UI elements
using System;


/// <summary>
/// Mirrors every Unity log message into a capped, colour-tagged text field and forwards errors and
/// exceptions to logStorage.
/// </summary>
public class ErrorLog : MonoBehaviour
{

    public bool showTextLog; // to show user log or not

    public int textBuffer = 1000; // hard limit in size of string for showTextLog

    public LogStorage logStorage;

    public Text errorLog; // the text field used to store the logs for user

    private string nowTimeString;
    /// <summary>
    /// Not readonly because each message overwrites it; unmatched log types reuse the previous
    /// colour.
    /// </summary>
    private string tagStart = "<color=white>";
    private readonly string tagEnd = "</color>";



    private void OnEnable()
    {
        Application.logMessageReceived += Application_logMessageReceived; // expand object with class method
    }

    private void OnDisable()
    {
        // Unsubscribing stops the static event from calling into this component after it is
        // disabled or destroyed.
        Application.logMessageReceived -= Application_logMessageReceived; // revert object with class method - if not, it will call a non exsisting method and crash!
    }

    // Called when a Log message is received
    private void Application_logMessageReceived(string _condition, string _stackTrace, LogType _type)
    {
        nowTimeString = DateTime.Now.ToString(); // stores time

        if (showTextLog)
        {
            // Colors tags based on error level
            switch (_type)
            {
                case LogType.Error:
                    tagStart = "<color=red>";
                    break;
                case LogType.Assert:
                    tagStart = "<color=white>";
                    break;
                case LogType.Warning:
                    tagStart = "<color=yellow>";
                    break;
                case LogType.Log:
                    tagStart = "<color=green>";
                    break;
                case LogType.Exception:
                    tagStart = "<color=red>";
                    break;
                default:
                    break;
            }

            // Display log in the text field
            errorLog.text += "\n- Type: " + tagStart + _type.ToString() + tagEnd + "\nLogget at: " + nowTimeString + " - Log Desc: " + _condition;

            // Keeps the newest textBuffer characters; e.g. 1200 characters with a buffer of 1000
            // drops the first 200, which can split a color tag.
            if (errorLog.text.Length > textBuffer)
                errorLog.text = errorLog.text.Remove(0, errorLog.text.Length - textBuffer); // removes old stuff to limit string size
        }

        // Runs whether or not showTextLog is set, so logStorage must always be assigned.
        if (_type == LogType.Exception || _type == LogType.Error)
            logStorage.AddLogLine(_type.ToString(), nowTimeString, _condition, _stackTrace);
    }
}
