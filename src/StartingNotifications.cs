/*
 * Loads startup notifications from JSON, drops the ones already acknowledged, and shows the rest
 * one at a time. It raises NoMoreStartNotificationsEvent when none remain or when the last one is
 * confirmed. Each acknowledgement is persisted by writing "+" under the notification's id in
 * PlayerPrefs, which InitNotifications checks on the next load. InitNotifications must run before
 * ShowNotifications, and counter indexes the filtered list and is advanced only by ConfirmButton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class StartingNotification
{
    public string id;
    public string description;
    public StartingNotification(string _id, string _description)
    {
        this.id = _id;
        this.description = _description;
    }
}
[Serializable]
public class StartingNotificationsList
{
    public List<StartingNotification> startingNotifications;
}
public class StartingNotifications : MonoBehaviour
{
    public static event EventHandler NoMoreStartNotificationsEvent = null;
    public Transform containerTransform;
    public Transform startingNotificationsPanel;
    public LocalizationDictionary localization;
    public Text notificationSubject;
    public Text notificationBody;

    public List<StartingNotification> startingNotifications = new List<StartingNotification>();
    private int counter;
    public void InitNotifications(string _json)
    {
        startingNotifications = JsonUtility.FromJson<StartingNotificationsList>(_json).startingNotifications;
        List<StartingNotification> list = new List<StartingNotification>();

        foreach (StartingNotification item in startingNotifications)
        {
            // Any non-empty stored value counts as seen. Example: three entries, one of whose ids
            // is already saved, leave a list of two.
            if (PlayerPrefs.GetString(item.id, string.Empty) == string.Empty)
            {
                list.Add(item);
            }
        }
        startingNotifications = list;
    }
    public void ShowNotifications()
    {
        if (startingNotifications.Count > 0)
        {
            containerTransform.gameObject.SetActive(true);
            startingNotificationsPanel.gameObject.SetActive(true);
            ShowNotification();
        }
        else
        {
            if(NoMoreStartNotificationsEvent != null)
                NoMoreStartNotificationsEvent(this, new EventArgs());
        }
    }
    void ShowNotification()
    {
        // The description field is the lookup key for both the subject and the body; the id is
        // used only as the PlayerPrefs key.
        notificationSubject.text = localization.GetLocalizedValueName(startingNotifications[counter].description, "not localized");
        notificationBody.text = localization.GetLocalizedValueDescription(startingNotifications[counter].description, "not localized");
    }
    public void ConfirmButton()
    {
        PlayerPrefs.SetString(startingNotifications[counter].id, "+");
        counter += 1;
        // With two entries, the second confirm makes counter 2, which hides both panels and raises
        // the event.
        if (counter >= startingNotifications.Count)
        {
            containerTransform.gameObject.SetActive(false);
            startingNotificationsPanel.gameObject.SetActive(false);
            if (NoMoreStartNotificationsEvent != null)
                NoMoreStartNotificationsEvent(this, new EventArgs());
        }
        else
        {
            ShowNotification();
        }
    }
}
