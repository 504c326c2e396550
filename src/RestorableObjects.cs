/*
 * Holds the saved restoration state of every RestorableObject as JSON strings keyed by object,
 * shared as one asset across scenes. Objects read and write their own entry through GetObjectData
 * and UpdateObjectData, while GetAllData and UpdateData turn the whole list into or out of one
 * JSON document. IsUpdated is set elsewhere; RestorableObject waits for it before loading.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu]
public class RestorableObjects : ScriptableObject
{
    public string localID;
    public List<RestorableObjectData> restorableObjects;

    public bool IsUpdated { get; set; }

    public void OnEnable()
    {
    }

    /// <summary>
    /// Unknown keys give an empty string rather than null, which RestorableObject.LoadData relies
    /// on.
    /// </summary>
    public string GetObjectData(string objKey)
    {
        if (restorableObjects.Any((obj) => obj.objectKey == objKey))
        {
            return restorableObjects.FirstOrDefault((obj) => obj.objectKey == objKey).objectData;
        }
        else
        {
            return string.Empty;
        }
    }

    public void UpdateObjectData(string key, string data)
    {
        // Empty data never replaces or creates an entry.
        if (data == null || data == string.Empty)
        {
            return;
        }
        if (restorableObjects.Any((obj) => obj.objectKey == key))
        {
            var objectData = restorableObjects.FirstOrDefault((obj) => obj.objectKey == key);
            objectData.objectData = data;
        }
        else
        {
            // The first save for a key appends a new entry; later ones update it in place.
            restorableObjects.Add(new RestorableObjectData(key, data));
        }

    }
    /// <summary>
    /// -----------------------Для работы с сервером---------------------------
    /// </summary>



    public string GetAllData()
    {
        // The list goes into an AllRestObjectsData wrapper, which JsonUtility needs because it
        // cannot serialize a bare list.
        var allData = new AllRestObjectsData()
        {
            allData = this.restorableObjects
        };
        return JsonUtility.ToJson(allData);
    }


    public void UpdateData(string data)
    {
        var objectData = JsonUtility.FromJson<AllRestObjectsData>(data);
        // Replaces the whole list with the one from the incoming document; entries missing there
        // are gone.
        restorableObjects = objectData.allData;
    }
    /// <summary>
    /// Looks up a building by its save key and reads isBuilded from its stored slot JSON; no list,
    /// no entry or unreadable data all give false.
    /// </summary>
    public bool IsBuildDone(string buildingName)
    {
        if (restorableObjects == null || restorableObjects.Count == 0)
        {
            return false;
        }
        var thisObject = restorableObjects.FirstOrDefault((obj) => obj.objectKey == buildingName);

        if (thisObject != null)
        {
            var thisObjectData = JsonUtility.FromJson<RestorableSlotsData>(thisObject.objectData);

            if (thisObjectData != null)
            {
                return thisObjectData.isBuilded;
            }
            else
            {
                return false;
            }
            
        }
        else
        {
            return false;
        }
    }
}

/// <summary>
/// A ship deck cell given by floor number and index within that floor.
/// </summary>
[System.Serializable]
public class DeckCell
{
    public int floor;
    public int index;
}

/// <summary>
/// Required items and affected deck cells for one restorable object, matched to
/// RestorableObject.SaveKey by name.
/// </summary>
[System.Serializable]
public class RestorableObjectItems
{
    public string name;
    public List<RestorableItem> BottomRestorableList = new List<RestorableItem>();
    public List<DeckCell> deckCells;
}
