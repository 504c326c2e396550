/*
 * Declares a delegate for parameterless int getters and event arguments that carry one text
 * message.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public delegate int GetIntDelegate();

public class TextEmitEventArgs : EventArgs
{
    public string message;
    public TextEmitEventArgs(string message)
    {
        this.message = message;
    }
}
