/*
 * Holds the text fields and the count and experience numbers of an item event; the constructor
 * sets every string to empty and both numbers to zero, and Print does nothing.
 */
using UnityEngine;
using UnityEngine.Networking;

public class EventItemInfo
{

    public string type;
    public string itemType;
    public string itemName;
    public string detail1;
    public string detail2;
    public string objectName;
    public int count;
    public int expirience;

    public EventItemInfo()
    {
        type = string.Empty;
        itemType = string.Empty;
        itemName = string.Empty;
        detail1 = string.Empty;
        detail2 = string.Empty;
        objectName = string.Empty;
        count = 0;
        expirience = 0;
    }
    public void Print()
    {
    }
}
