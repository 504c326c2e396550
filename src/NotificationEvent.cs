/*
 * Broadcasts notifications from a ScriptableObject asset to registered listeners, and each Raise
 * overload forwards a count, a message, or only the type. Listeners are called in reverse
 * registration order, so a listener can unregister itself during a raise without another listener
 * being skipped.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class NotificationEvent : ScriptableObject
{
    private readonly List<NotificationEventListener> eventListeners = 
        new List<NotificationEventListener>();

    public void Raise(int count, string message, NotificationType notificationType = NotificationType.Deffoult)
    {
        for (int i = eventListeners.Count - 1; i >= 0; i--)
            eventListeners[i].OnEventRaised(count, message, notificationType);
    }

    public void Raise(string message, NotificationType notificationType = NotificationType.Deffoult)
    {
        for (int i = eventListeners.Count - 1; i >= 0; i--)
            eventListeners[i].OnEventRaised(message, notificationType);
    }

    public void Raise(NotificationType notificationType = NotificationType.Deffoult)
    {
        // Listeners get an empty string when no message is given.
        for (int i = eventListeners.Count - 1; i >= 0; i--)
            eventListeners[i].OnEventRaised(string.Empty, notificationType);
    }

    public void RegisterListener(NotificationEventListener listener)
    {
        // Duplicates are ignored, so each listener is called once per raise.
        if (!eventListeners.Contains(listener))
            eventListeners.Add(listener);
    }

    public void UnregisterListener(NotificationEventListener listener)
    {
        if (eventListeners.Contains(listener))
            eventListeners.Remove(listener);
    }
}
