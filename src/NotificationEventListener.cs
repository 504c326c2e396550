using UnityEngine;

/// <summary>
/// Ties a NotificationEvent to a NotificationSystem, subscribing only while this component is
/// enabled: each raise hands the count, message and type on, and the system builds the notice.
/// </summary>
public class NotificationEventListener : MonoBehaviour
{
    [Tooltip("Event to register with.")]
    public NotificationEvent Event;

    [Tooltip("System that shows the notices.")]
    public NotificationSystem notificationSystem;

    /// <summary>
    /// Event must be assigned before the component is enabled.
    /// </summary>
    private void OnEnable()
    {
        Event.RegisterListener(this);
    }

    private void OnDisable()
    {
        Event.UnregisterListener(this);
    }

    public void OnEventRaised(int count, string message, NotificationType notificationType)
    {
        notificationSystem.count = count;
        OnEventRaised(message, notificationType);
    }

    public void OnEventRaised(string message, NotificationType notificationType)
    {
        notificationSystem.text = message;
        notificationSystem.notificationType = notificationType;
        notificationSystem.SetText();
    }
}
