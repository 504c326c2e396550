using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's cloud: items bought, won or crafted wait here until the player takes them into
/// the bag. Loaded from the copy GameDownloader keeps in PlayerPrefs and uploaded whole by
/// GameUploader. Taken items stay in the list, marked isTaken, so the server keeps the record.
/// </summary>
[CreateAssetMenu(menuName = "Shop/CloudStorage", fileName = "CloudStorage")]
public class CloudStorage : ScriptableObject
{
    public CloudItemsList cloudItems = new CloudItemsList();
    private string prefsString = "cloud_storage";

    public void LoadItems()
    {
        CloudItemsList loaded = null;
        string json = PlayerPrefs.GetString(prefsString, string.Empty);
        if (!string.IsNullOrEmpty(json))
        {
            try
            {
                loaded = JsonUtility.FromJson<CloudItemsList>(json);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Cloud storage could not be read: " + e.Message);
            }
        }
        if (loaded == null)
            loaded = new CloudItemsList();
        if (loaded.cloudItems == null)
            loaded.cloudItems = new List<CloudItem>();
        cloudItems = loaded;
    }

    public void AddToCloud(CloudItemType source, string id, ShopItem shopItem, bool taken)
    {
        cloudItems.cloudItems.Add(new CloudItem(source, id, shopItem, taken));
        SaveItems();
    }

    /// <summary>
    /// Marks the item at index as taken; an index outside the list (IndexOf found nothing) does
    /// nothing.
    /// </summary>
    public void TakeFromCloud(int index)
    {
        if (index < 0 || index >= cloudItems.cloudItems.Count)
            return;
        cloudItems.cloudItems[index].isTaken = true;
        SaveItems();
    }

    private void SaveItems()
    {
        PlayerPrefs.SetString(prefsString, JsonUtility.ToJson(cloudItems));
    }
}

[System.Serializable]
public class CloudItemsList
{
    public string localID;
    public List<CloudItem> cloudItems = new List<CloudItem>();
}
