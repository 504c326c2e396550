/*
 * Runs a settings panel. When enabled, it fills a language dropdown from the Languages enum and
 * loads the player name. It also shows the saved sound and music states by sliding two background
 * markers, and shows the player ID and Google connection status. UI callbacks then change the
 * language, rename the player, toggle sound and music, copy the ID, and raise static events to
 * link or unlink a Google ID. Sound and music "off" states persist in PlayerPrefs as the string
 * "off", and "on" is stored by deleting the key. OnEnable must run before Music, because it caches
 * the music manager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SettingsController : MonoBehaviour
{
    /// <summary>
    /// Raised by TryAddGoogleID when the stored Google ID is empty; RemoveGoogleEvent is raised
    /// instead when it is not.
    /// </summary>
    public static event EventHandler AddGoogleEvent = null;
    public static event EventHandler RemoveGoogleEvent = null;
    public LocalizationDictionary localizationDictionary;
    public PlayerStatsSO statsSO;
    public Dropdown dropdown;
    public Transform settingsPanel;
    public InputField inputField;
    public InterfaceControllerSO interfaceControllerSO;
    public Transform exeptionButton;
    private MusicSoundManager musicSource;
    public Text connctionStatusText;
    public Transform connIcon;
    public Transform musicBack;
    public Transform soundBack;
    public Text idText;

    private string soundSetting = "soundSetting";
    private string soundOffState = "off";
    private string musicContainer = "MainCamera";
    private string musicSetting = "musicSetting";
    private string musicOffState = "off";
    /// <summary>
    /// Anchored x of a marker while its channel is on; when the channel is off, the marker sits at
    /// x 0.
    /// </summary>
    public readonly float offsetBack = 248f;
    public string connectedDesc = "Connected";
    public string dissconnectedDesc = "Dissconnected";

    private void OnEnable()
    {
        dropdown.options.Clear();

        // Enum.GetValues lists members in underlying-value order, and the selected index below is
        // the current language cast to int, so the enum values must run 0, 1, 2 and so on without
        // gaps for the right entry to be picked.
        foreach (Languages language in Enum.GetValues(typeof(Languages)))
        {
            dropdown.options.Add(new Dropdown.OptionData(language.ToString()));
        }
        dropdown.value = (int)localizationDictionary.language;
        inputField.text = statsSO.playerManager.currentPlayerStats.playerName;
        // Finds the object tagged MainCamera each time the panel is enabled and caches its
        // MusicSoundManager for Music to use.
        musicSource = GameObject.FindGameObjectWithTag(musicContainer).GetComponent<MusicSoundManager>();
        // A missing key returns the empty default, which is not "off", so a fresh install shows
        // sound on with the marker at x 248.
        if (PlayerPrefs.GetString(soundSetting, string.Empty) == soundOffState)
        {
            soundBack.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }
        else
        {
            soundBack.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(offsetBack, 0);
        }
        if (PlayerPrefs.GetString(musicSetting, string.Empty) == musicOffState)
        {
            musicBack.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }
        else
        {
            musicBack.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(offsetBack, 0);
        }
       idText.text = GameManager.currentID;
        SetConnectionText();
    }
    public void LanguageSelect()
    {
        // The dropdown index is cast back to Languages, the reverse of the mapping set up in
        // OnEnable.
        localizationDictionary.LoadLocalizedText((Languages)dropdown.value);

        LocalizedUIText[] localizedUITexts =  GetComponentsInChildren<LocalizedUIText>();
        foreach (LocalizedUIText text in localizedUITexts)
        {
            text.Localize();
        }

        // Toggling each active child off and then on makes Unity run its disable and enable
        // callbacks again with the new language already loaded; inactive children are skipped.
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeInHierarchy)
            {
                child.gameObject.SetActive(false);
                child.gameObject.SetActive(true);
            }
        }
        exeptionButton.gameObject.SetActive(false);
    }

    public void ShowSettings()
    {
        interfaceControllerSO.interfaceController.ShowSettingsPannel();
    } 
    public  void Confirm()
    {
        // Renames only when the text differs, so confirming an unchanged name never calls
        // ChangeName.
        if(inputField.text != statsSO.playerManager.currentPlayerStats.playerName)
        {
            statsSO.playerManager.ChangeName(inputField.text);
        }
    }
    public void Sound()
    {
        // A saved "off" turns back to on by restoring full listener volume and deleting the key;
        // any other state mutes and saves "off". Example: with no key saved, one call sets volume
        // to 0 and moves the marker from x 248 to 0.
        if (PlayerPrefs.GetString(soundSetting, string.Empty) == soundOffState)
        {
            AudioListener.volume = 1f;
            PlayerPrefs.DeleteKey(soundSetting);
            soundBack.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(offsetBack, 0);
        }
        else
        {
            AudioListener.volume = 0;
            PlayerPrefs.SetString(soundSetting, soundOffState);
            soundBack.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }
    }
    public void Music()
    {
        // Mirrors Sound, but flips the cached manager's isPlay flag instead of the global listener
        // volume.
        if (PlayerPrefs.GetString(musicSetting, string.Empty) == musicOffState)
        {
            musicSource.isPlay = true;
            PlayerPrefs.DeleteKey(musicSetting);
            musicBack.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(offsetBack, 0);
        }
        else
        {
            musicSource.isPlay = false;
            PlayerPrefs.SetString(musicSetting, musicOffState);
            musicBack.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }
    }
    public void CopyID()
    {
        GUIUtility.systemCopyBuffer = idText.text;
    }
    public void TryAddGoogleID()
    {
        // An empty ID counts as not linked, so the add event fires; a null ID is not equal to
        // string.Empty and takes the remove branch. With no subscribers, the null checks make the
        // call do nothing.
        if (statsSO.playerManager.currentPlayerStats.googleID == string.Empty)
        {
            if(AddGoogleEvent != null)
                AddGoogleEvent(this, new EventArgs());
        }
        else
        {
            if (RemoveGoogleEvent != null)
                RemoveGoogleEvent(this, new EventArgs());
        }
    }
    public void SetConnectionText()
    {
        // Uses the same empty-ID test as TryAddGoogleID; the icon is active only while
        // disconnected, and the two description fields serve as localization keys.
        if (statsSO.playerManager.currentPlayerStats.googleID == string.Empty)
        {
            connctionStatusText.text = localizationDictionary.GetLocalizedValueName(dissconnectedDesc, "not localized"); 
            connIcon.gameObject.SetActive(true);
        }
        else
        {
            connctionStatusText.text = localizationDictionary.GetLocalizedValueName(connectedDesc, "not localized");
            connIcon.gameObject.SetActive(false);
        }
    }
}
