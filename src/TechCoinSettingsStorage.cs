/*
 * Holds the tech coin settings and the list of TechCoinItemController spots currently enabled, and
 * raises one of them at random. Init overwrites the settings from JSON, and they are written back
 * to PlayerPrefs under techCoinSettings when the asset is disabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
[CreateAssetMenu(menuName = "Additional/Create TechCoinSettingsStorage", fileName = "TechCoinSettingsStorage")]
public class TechCoinSettingsStorage : ScriptableObject {
    public TechCoinSettings techCoinSettings;
    public int currentIndex;
    public List<TechCoinItemController> techCoinItems = new List<TechCoinItemController>();
    public void Init(string _json) {
        // FromJsonOverwrite fills the existing settings object, so fields missing from the JSON
        // keep their current values.
        JsonUtility.FromJsonOverwrite(_json, techCoinSettings);
    }
    public void AddToList(TechCoinItemController _techCoin) {
        techCoinItems.Add(_techCoin);
    }
    public void RemoveFromList(TechCoinItemController _techCoin) {
        try {
            techCoinItems.Remove(_techCoin);
        } catch (Exception e) {
            Debug.LogError(e.Message);
        }
    }
    /// <summary>
    /// Возникнет рандомный объект
    /// </summary>
    public void RaiseRandomTechItem() {
        try {
            // With no registered spots nothing is raised.
            if (techCoinItems.Count > 0) {
                // The int Range excludes its maximum, so with 3 spots currentIndex is 0, 1 or 2.
                currentIndex = UnityEngine.Random.Range(0, techCoinItems.Count);
                techCoinItems[currentIndex].Raise();
            }
        } catch (Exception e) {
            Debug.LogError(e.Message);
        }
    }
    void OnDisable() {
        PlayerPrefs.SetString("techCoinSettings", JsonUtility.ToJson(techCoinSettings));
    }
}
[System.Serializable]
public class TechCoinSettings {
    public float frequencyOfOccurrence = 30f;
    public float chanceOfAppearance = 1f;
    public float availableTechCoinMultiplier = 0.8f;
    public float radiusCast = 15f;
}
