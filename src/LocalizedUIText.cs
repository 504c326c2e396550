/*
 * Writes a looked-up phrase from the assigned LocalizationDictionary into a legacy UI Text, a
 * TextMeshProUGUI, or both, on the same GameObject. Localize runs on every enable and again
 * through LocalizeImmediatly after the key changes. showDescription picks the description half of
 * the entry instead of the name, and fallbackText is shown for keys the dictionary lacks.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using TMPro;

/// <summary>
/// This component allows us to automatically localize a UI.Text component
/// </summary>
[DisallowMultipleComponent]
public class LocalizedUIText : MonoBehaviour
{
    [Tooltip("The name of the phrase we want to use for this localized component")]
    [SerializeField]
    [FormerlySerializedAs("PhraseName")]
    public string key;
    public LocalizationDictionary currentDictionary;

    [Tooltip("If PhraseName couldn't be found, this text will be used")]
    public string fallbackText;
    public bool showDescription;

    private void OnEnable()
    {
        Localize();
    }

    public void Localize()
    {
        Text text = GetComponent<Text>();
        // The Text and TextMeshProUGUI checks are independent, so when both components exist both
        // get the same string; nothing is written while currentDictionary is unassigned.
        if (text != null && currentDictionary != null)
        {
            if (showDescription)
                text.text = currentDictionary.GetLocalizedValueDescription(key, fallbackText);
            else
                text.text = currentDictionary.GetLocalizedValueName(key, fallbackText);
        }

        TextMeshProUGUI textPro = GetComponent<TextMeshProUGUI>();
        if (textPro != null && currentDictionary != null)
        {
            if (showDescription)
                textPro.text = currentDictionary.GetLocalizedValueDescription(key, fallbackText);
            else
                textPro.text = currentDictionary.GetLocalizedValueName(key, fallbackText);

        }

    }

    public void LocalizeImmediatly(string newKey)
    {
        key = newKey;
        Localize();
    }

}
