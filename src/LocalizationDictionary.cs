using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Shared dictionary asset; localizedText is static, so every instance reads the last language
/// loaded.
/// </summary>
[CreateAssetMenu(menuName = "Localization/LocalizationDictionary")]
public class LocalizationDictionary : ScriptableObject
{
    /// <summary>
    /// A scriptable object serves as a dictionary for localization.
    /// You set it on the serializable field of all scripts that need to be localized
    /// </summary>
    ///        
    public Languages language;
    /// <summary>
    /// Number of entries in the language that was loaded last, kept for viewing.
    /// </summary>
    public int count;
    private string playerCurrentLanguage = "curent_game_language";
    private string prefixLanguage = "localization_";

    /// <summary>
    /// The missing text string is returned on GetLocalizedValueName/GetLocalizedValueDescription if a phrase hasn't been found. Modify this if needed.
    /// </summary>

    public const string missingTextString = "not localized";

    /// <summary>
    /// Select the right language.
    /// </summary>

    public void OnEnable()
    {
        LoadLanguage();
    }

    public static Dictionary<string, TypeOfDescriptedItem> localizedText = new Dictionary<string, TypeOfDescriptedItem>();
    private Dictionary<Languages, string> listLocalizations = new Dictionary<Languages, string>();


    /// <summary>
    /// Add json to dictonary for our localisation
    /// </summary>
    /// <param name="_language"></param>
    /// <param name="jsonData"></param>
    public void AddLocalization(Languages _language, string jsonData)
    {
        try
        {
            // Dictionary.Add throws on a duplicate language; the exception is logged and the first
            // JSON is kept.
            listLocalizations.Add(_language, jsonData);
        }
        catch (Exception exc)
        {
            Debug.LogWarning(exc.Message);
        }
    }
    /// <summary>
    /// Load current Language 
    /// </summary>
    public void LoadLanguage()
    {
        //Set Default for first activation Dictionary System
        if (PlayerPrefs.GetString(playerCurrentLanguage, string.Empty) == string.Empty)
            PlayerPrefs.SetString(playerCurrentLanguage, Application.systemLanguage.ToString());
        //Set some Language whn can't get systemLanguage
        try
        {
            language = (Languages)Enum.Parse(typeof(Languages), PlayerPrefs.GetString(playerCurrentLanguage, string.Empty));
        }
        catch (ArgumentException)
        {
            // When the saved name is not a Languages value, Russian is used.
            language = Languages.Russian;
        }
        LoadLocalizedText(language);
    }

    /// <summary>
    /// Load a selected language from the list
    /// </summary>
    /// <param name="localLanguage"></param>
    public void LoadLocalizedText(Languages localLanguage)
    {
        language = localLanguage;
        // The old texts are cleared even when no JSON is registered for the new language, which
        // then leaves every lookup returning the fallback.
        localizedText.Clear();
        string languageDiskPath = prefixLanguage + localLanguage.ToString();
        if (listLocalizations.ContainsKey(localLanguage))
        {
            // load the file into a class
            LocalizationData data = JsonUtility.FromJson<LocalizationData>(listLocalizations[localLanguage]);
            if (data != null)
            {
                for (int i = 0; i < data.localizationItems.Length; i++)
                {
                    // Add throws on a duplicate key, which stops loading the rest of the file.
                    localizedText.Add(data.localizationItems[i].key, new TypeOfDescriptedItem(data.localizationItems[i].name,data.localizationItems[i].description));
                }
            }
            count = localizedText.Count;
            //Save for this moment
            PlayerPrefs.SetString(playerCurrentLanguage, localLanguage.ToString());
        }
    }

    /// <summary>
    /// Return a localized string value of a said phrase when passing a phrase application
    /// </summary>
    /// <param name="key">The phrase we want to get it's localized version</param>
    /// <param name="fallback">If we don't find a localized text, this text will be returned instead</param>
    /// <returns></returns>
    public string GetLocalizedValueName(string key, string fallback = missingTextString)
    {
        // When the key is missing, the fallback is returned for both name and description.
        TypeOfDescriptedItem localizedDescriptions = new TypeOfDescriptedItem(fallback, fallback);

        if (localizedText.ContainsKey(key))
        {
            localizedDescriptions = localizedText[key];
        }

        return localizedDescriptions.name;
    }
    /// <summary>
    /// Return a localized string value of a said phrase when passing a phrase application
    /// </summary>
    /// <param name="key">The phrase we want to get it's localized version</param>
    /// <param name="fallback">If we don't find a localized text, this text will be returned instead</param>
    /// <returns></returns>
    public string GetLocalizedValueDescription(string key, string fallback = missingTextString)
    {
        TypeOfDescriptedItem localizedDescriptions = new TypeOfDescriptedItem(fallback, fallback);

        if (localizedText.ContainsKey(key))
        {
            localizedDescriptions = localizedText[key];
        }

        return localizedDescriptions.description;
    }
}
