/*
 * Stores per-location timing settings in a ScriptableObject asset that can be overwritten from
 * JSON. IventLocation looks up its entry by locationName and falls back to its own defaults when
 * none exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Additional/Create IventLocationsSettings", fileName = "IventLocationsSettingsStorage")]
public class IventLocationsSettings : ScriptableObject
{
    public IventLocationSettingsList settingsList;

    /// <summary>
    /// FromJsonOverwrite fills the existing settingsList in place, so fields absent from the JSON
    /// keep their current values.
    /// </summary>
    public void Init(string _json)
    {
        JsonUtility.FromJsonOverwrite(_json, settingsList);
    }
}

[Serializable]
public class IventLocationSettings
{
    public string locationName;
    public float frequencyOfOccurrence;
    public float lifetime;
    public float probabilityOfAppearance;
    /// <summary>
    /// Kept out of JSON, so Init never changes it; IventLocation fills it from PlayerPrefs.
    /// </summary>
    [NonSerialized]
    public int cicleNumber;

    public IventLocationSettings(string _name, float _frequency, float _lifetime, float _probability)
    {
        locationName = _name;
        frequencyOfOccurrence = _frequency;
        lifetime = _lifetime;
        probabilityOfAppearance = _probability;
    }
}

[Serializable]

public class IventLocationSettingsList
{
    public List<IventLocationSettings> settingList = new List<IventLocationSettings>();
}
