/*
 * A ScriptableObject that keeps chest data for scenes: per-level chest counts, the chest
 * controllers currently registered, and saved chest drops looked up by chest name. Settings and
 * saves are serialized to JSON with JsonUtility and written to PlayerPrefs when the asset is
 * disabled. Loading goes through the two Init methods, and loading the saves raises AllSaveLoaded
 * so listeners can read them. AddConcreteChestSave keeps one entry per chest name by replacing the
 * drop of an existing entry instead of adding a second.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
[CreateAssetMenu(menuName = "Additional/Create ScenesChestsStorage", fileName = "ScenesChestsStorage")]

public class ScenesChestsStorage : ScriptableObject {
    /// <summary>
    /// Настройки сундуков каждой сценты
    /// </summary>
    public LevelsChestsSettings chestsSettings = new LevelsChestsSettings();
    /// <summary>
    /// Контроллеры всех выживающих сундуков
    /// </summary>
    public List<ControlledChest> controlledChests = new List<ControlledChest>();
    /// <summary>
    /// Сейвы всех сундуков, с учётом только избранной сцены
    /// </summary>
    public AllChestSave allChestSave = new AllChestSave();
    /// <summary>
    /// Raised only at the end of InitAllChestSave, after allChestSave has been replaced.
    /// </summary>
    public event EventHandler AllSaveLoaded;
    public void AddChest(ControlledChest _chest) {
        // Controllers add and remove themselves here; List.Remove ignores one that is not present.
        controlledChests.Add(_chest);
    }
    public void RemoveChest(ControlledChest _chest) {
        controlledChests.Remove(_chest);
    }
    public void OnDisable() {
        // Settings and saves go to separate PlayerPrefs keys, matching the two Init methods that
        // read them back.
        PlayerPrefs.SetString("chestsSettings", SaveChestsSettings());
        PlayerPrefs.SetString("playerIslandChestSaves", SaveAllChestSave());
    }
    public void InitChestsSettings(string _json) {
        chestsSettings = JsonUtility.FromJson<LevelsChestsSettings>(_json);
    }
    public string SaveChestsSettings() {
        return JsonUtility.ToJson(chestsSettings);
    }
    public void InitAllChestSave(string _json) {
        // FromJson builds a new object, so the previous saves are discarded rather than merged.
        allChestSave = JsonUtility.FromJson<AllChestSave>(_json);
        AllSaveLoaded?.Invoke(this, new System.EventArgs());
    }
    public string SaveAllChestSave() {
        // Writes GameManager.currentID into the save before serializing, so the JSON records the
        // ID it was written under.
        allChestSave.localID = GameManager.currentID;
        return JsonUtility.ToJson(allChestSave);
    }
    public void ClearAllChestSave() {
        allChestSave.sceneChestSaves.Clear();
    }
    /// <summary>
    /// Возвращает сейв конкретного сундука, если его нет возвращает null
    /// </summary>
    /// <param name="_name">Название сундука</param>
    public SceneChestSave GetCocreteChestSave(string _name) {
        // Find returns the first save with this chestName, or null when none matches.
        return allChestSave.sceneChestSaves.Find(delegate (SceneChestSave someSave) {
            return someSave.chestName == _name;
        });
    }
    /// <summary>
    /// Проверяет существует ли сейв с таким названием
    /// </summary>
    /// <param name="_name">Название сундука</param>
    public bool IsConcreteChestSave(string _name) {
        // True exactly when GetCocreteChestSave would return a non-null save.
        if (allChestSave.sceneChestSaves.Find(delegate (SceneChestSave someSave) {
            return someSave.chestName == _name;
        }) != null) {
            return true;
        } else {
            return false;
        }
    }
    public void RemoveConcreteChestSave(string _name) {
        var save = allChestSave.sceneChestSaves.Find(delegate (SceneChestSave someSave) {
            return someSave.chestName == _name;
        });
        // A name with no save is ignored.
        if (save != null) {
            allChestSave.sceneChestSaves.Remove(save);
        }
    }
    public void AddConcreteChestSave(string _name, string _drop) {
        var save = allChestSave.sceneChestSaves.Find(delegate (SceneChestSave someSave) {
            return someSave.chestName == _name;
        });
        if (save == null) {
            allChestSave.sceneChestSaves.Add(new SceneChestSave(_name, _drop));
        } else {
            // Replaces the drop text in place, so the list never holds two saves with the same
            // name.
            save.chestDrop = _drop;
        }
    }
}
[Serializable]
public class LevelsChestsSettings {
    public List<ChestsSettings> chestsSettings;
}
[Serializable]
public class ChestsSettings {
    public string levelName;
    public int chestsNumber;
}
[Serializable]
public class AllChestSave {
    public string localID;
    public List<SceneChestSave> sceneChestSaves;
}
[Serializable]
public class SceneChestSave {
    public string chestName;
    public string chestDrop;
    public SceneChestSave(string _name, string _drop) {
        chestName = _name;
        chestDrop = _drop;
    }
}
