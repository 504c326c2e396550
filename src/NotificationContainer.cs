using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The notice prefab's parts: NotificationSystem writes the composed message and the icon of its
/// type into them.
/// </summary>
public class NotificationContainer : MonoBehaviour
{
    public Text messageText;
    public Image iconImage;
}
