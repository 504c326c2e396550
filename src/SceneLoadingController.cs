/*
 * Keeps the loading bar in step with scenesManager.loadingLevel every frame, and on ReloadScreen
 * shows a random presentation from the list: its localized title, its description and its
 * background sprite. Consecutive reloads never repeat the same entry unless the list has only one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SceneLoadingController : MonoBehaviour {
    public ScenesManager scenesManager;
    public ItemsStorage itemsStorage;
    public LocalizationDictionary localizationDictionary;
    public Image loadingBar;
    public Text presentationName;
    public Text presentationDescription;
    public Image presentationBackground;
    public List<ScenePresentation> scenePresentations;

    int currentIndex;

    const int cellCount = 3;
    /// <summary>
    /// Starts outside the valid index range of any list with 100 or fewer entries, so the first
    /// pick is never rejected as a repeat.
    /// </summary>
    int prevIndex = 100;

    /// <summary>
    /// Copies the progress value straight into fillAmount each frame; that value is expected to be
    /// in the 0 to 1 range.
    /// </summary>
    private void Update() {
        loadingBar.fillAmount = scenesManager.loadingLevel;
    }

    public void ReloadScreen() {
        if (scenePresentations != null && scenePresentations.Count != 0) {
            // Draws again while the pick repeats the previous one. Random.Range with integers
            // excludes the upper bound. The Count > 1 guard stops an endless loop when there is a
            // single entry.
            do {
                currentIndex = Random.Range(0, scenePresentations.Count);
            } while (currentIndex == prevIndex && scenePresentations.Count > 1);
            prevIndex = currentIndex;
            presentationName.text = localizationDictionary.GetLocalizedValueName(scenePresentations[currentIndex].loadingScreenDescription);
            presentationDescription.text = localizationDictionary.GetLocalizedValueDescription(scenePresentations[currentIndex].loadingScreenDescription);
            presentationBackground.sprite = scenePresentations[currentIndex].backgroundImage;
        }
    }
}
