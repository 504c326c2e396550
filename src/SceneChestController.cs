/*
 * Thins out the registered chests on the active scene to the number set in its chest settings by
 * hiding chests at random. Init has to run after the chests have registered with the storage.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneChestController : MonoBehaviour
{
    public ScenesChestsStorage scenesChestsStorageSO;

    int countChestOnScene;

    public void Init()
    {
        int chestNumber = scenesChestsStorageSO.controlledChests.Count;

        var sceneSettings = scenesChestsStorageSO.chestsSettings.chestsSettings.Find(someScene => {
            return someScene.levelName == SceneManager.GetActiveScene().name;
        });

        // Number to keep: the scene's chestsNumber capped at the registered count, or 0 when the
        // scene has no settings. Example: 5 registered and 3 configured keeps 3.
        countChestOnScene = sceneSettings != null ? sceneSettings.chestsNumber <= chestNumber ? sceneSettings.chestsNumber : chestNumber : 0;

        if (scenesChestsStorageSO.controlledChests.Count > 0 && scenesChestsStorageSO.controlledChests.Count >= countChestOnScene)
        {
            // Example: 5 registered minus 3 kept gives 2 chests to hide; with no settings every
            // registered chest is hidden.
            var chestsToHide = scenesChestsStorageSO.controlledChests.Count - countChestOnScene;

            for (int i = 0; i < chestsToHide; i++)
            {
                // A fresh random index over the list's current count is drawn on each pass.
                var index = Random.Range(0, scenesChestsStorageSO.controlledChests.Count);
                scenesChestsStorageSO.controlledChests[index].HideChest();
            }

        }

    }

    public void ClearAllSaves()
    {
        scenesChestsStorageSO.ClearAllChestSave();
    }
}
