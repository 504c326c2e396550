/*
 * Sends game analytics to Localytics through static wrapper methods. Each wrapper refills the
 * shared attributes dictionary, usually through InitAttributes, then tags one event and uploads.
 * The component itself only turns on SDK logging, registers for analytics callbacks and, while
 * enabled, logs session and tag callbacks. playerStatsSO is static and must be assigned before any
 * wrapper that calls InitAttributes, including SessionStart.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using LocalyticsUnity;
using System.Collections.Generic;

public class LocReporter : MonoBehaviour
{
    static public PlayerStatsSO playerStatsSO;

    /// <summary>
    /// One dictionary is reused by every wrapper. Each wrapper clears it before adding, because Add
    /// throws on a key that is already present, and no wrapper adds a key that InitAttributes has
    /// already set.
    /// </summary>
    public static Dictionary<string, string> attributes = new Dictionary<string, string>();

    /// <summary>
    /// Set once the game screen has opened. After that, the loading-stage wrappers other than
    /// LoadingAppStarted report nothing, and nothing here sets the flag back to false, so
    /// game_screen_opened is sent at most once per run.
    /// </summary>
    private static bool isStarted = false;

    private void OnEnable()
    {
        // Logging and analytics registration are repeated on every enable.
        Localytics.LoggingEnabled = true;
        Localytics.RegisterForAnalyticsEvents();

        // Dimension 0 stays Unknown until InitAttributes can check for a developer account.
        Localytics.SetCustomDimension(0, "Unknown");

        // The same handlers are removed in OnDisable, so a disabled component is not called back.
        Localytics.OnLocalyticsDidTagEvent += Localytics_OnLocalyticsDidTagEvent;
        Localytics.OnLocalyticsSessionWillOpen += Localytics_OnLocalyticsSessionWillOpen;
        Localytics.OnLocalyticsSessionDidOpen += Localytics_OnLocalyticsSessionDidOpen;
        Localytics.OnLocalyticsSessionWillClose += Localytics_OnLocalyticsSessionWillClose;
    }

    private void OnDisable()
    {
        Localytics.OnLocalyticsDidTagEvent -= Localytics_OnLocalyticsDidTagEvent;
        Localytics.OnLocalyticsSessionWillOpen -= Localytics_OnLocalyticsSessionWillOpen;
        Localytics.OnLocalyticsSessionDidOpen -= Localytics_OnLocalyticsSessionDidOpen;
        Localytics.OnLocalyticsSessionWillClose -= Localytics_OnLocalyticsSessionWillClose;
    }

    private void Localytics_OnLocalyticsDidTagEvent(string eventName, Dictionary<string, string> attributes, long customerValueIncrease)
    {
        // The attributes parameter hides the static field, so the count logged is that of the
        // tagged event.
        Debug.Log("Did tag event: name: " + eventName + " attributes.Count: " + attributes.Count + " customerValueIncrease: " + customerValueIncrease);
    }

    private void Localytics_OnLocalyticsSessionWillClose()
    {
        Debug.Log("Session will close");
    }

    private void Localytics_OnLocalyticsSessionDidOpen(bool isFirst, bool isUpgrade, bool isResume)
    {
        Debug.Log("Session did open: isFirst: " + isFirst + " isUpgrade: " + isUpgrade + " isResume: " + isResume);
    }

    private void Localytics_OnLocalyticsSessionWillOpen(bool isFirst, bool isUpgrade, bool isResume)
    {
        Debug.Log("Session will open: isFirst: " + isFirst + " isUpgrade: " + isUpgrade + " isResume: " + isResume);
    }

    //Обертки для конкретных событий-------------------------------------------------------------------

    public static void InitAttributes()
    {
        // Clears the shared dictionary and refills it with the attributes every tagged event
        // carries; callers add their own keys after it returns.
        attributes.Clear();
        attributes.Add("Customer ID", GameManager.currentID);
        attributes.Add("Level", playerStatsSO.playerManager.currentPlayerStats.playerCurrentLevel.ToString());
        attributes.Add("Location", SceneManager.GetActiveScene().name);
        attributes.Add("Session number", playerStatsSO.playerManager.currentPlayerStats.playerSessionNumber.ToString());
        // Developer accounts get Developer in dimension 0, and everyone else gets Unknown.
        Localytics.SetCustomDimension(0, playerStatsSO.IsDeveloper() ? "Developer" : "Unknown");
    }

    //Loading

    public static void LoadingAppStarted()
    {
        // Unlike InitAttributes, this reads no player stats, so it does not need playerStatsSO.
        attributes.Clear();
        attributes.Add("Customer ID", GameManager.currentID);
        attributes.Add("Stage", "app_started");

        Localytics.TagEvent("Loading", attributes);
        Localytics.SetCustomDimension(0, "Unknown");
        Localytics.Upload();
    }

    public static void LoadingGameScreenOpened()
    {

        // The flag set here also silences the later loading-stage wrappers.
        if (!isStarted)
        {
            isStarted = true;

            InitAttributes();
            attributes.Add("Stage", "game_screen_opened");

            Localytics.TagEvent("Loading", attributes);
            Localytics.Upload();
        }
    }

    public static void LoadingIsThisPlayer()
    {

        // Like the other loading stages below, this is reported only before the game screen has
        // opened.
        if (!isStarted)
        {
            attributes.Clear();
            attributes.Add("Customer ID", GameManager.currentID);
            attributes.Add("Stage", "player_is_in_base");

            Localytics.TagEvent("Loading", attributes);
            Localytics.Upload();
        }
    }

    public static void LoadingPlayerHaveRaft()
    {

        if (!isStarted)
        {
            attributes.Clear();
            attributes.Add("Customer ID", GameManager.currentID);
            attributes.Add("Stage", "player_raft_check");

            Localytics.TagEvent("Loading", attributes);
            Localytics.Upload();
        }
    }

    public static void LoadingStartLoadingScene()
    {

        if (!isStarted)
        {
            attributes.Clear();
            attributes.Add("Customer ID", GameManager.currentID);
            attributes.Add("Stage", "first_scene_start_loading");

            Localytics.TagEvent("Loading", attributes);
            Localytics.Upload();
        }
    }

    public static void LoadingEndLoadingScene()
    {
        if (!isStarted)
        {
            attributes.Clear();
            attributes.Add("Customer ID", GameManager.currentID);
            attributes.Add("Stage", "first_scene_end_loading");

            Localytics.TagEvent("Loading", attributes);
            Localytics.Upload();
        }
    }

    public static void LoadingStartDownloadPlayer()
    {

        if (!isStarted)
        {
            attributes.Clear();
            attributes.Add("Customer ID", GameManager.currentID);
            attributes.Add("Stage", "start_download_player");

            Localytics.TagEvent("Loading", attributes);
            Localytics.Upload();
        }
    }

    public static void LoadingEndDownloadPlayer()
    {

        if (!isStarted)
        {
            attributes.Clear();
            attributes.Add("Customer ID", GameManager.currentID);
            attributes.Add("Stage", "end_download_player");

            Localytics.TagEvent("Loading", attributes);
            Localytics.Upload();
        }
    }
    //Loading

    public static void FirstOpen()
    {
        attributes.Clear();
        // First open sends a fixed level of 1 instead of reading player stats.
        attributes.Add("Customer ID", GameManager.currentID);
        attributes.Add("Level", "1");
        attributes.Add("Location", SceneManager.GetActiveScene().name);
        Localytics.TagEvent("First open", attributes);
        Localytics.SetCustomDimension(0, "Unknown");
        Localytics.Upload();
    }

    public static void SessionStart()
    {
        // NewSession runs first, so the session number that InitAttributes reads comes from the
        // session being started.
        playerStatsSO.NewSession();

        InitAttributes();

        Localytics.TagEvent("Session start", attributes);
        Localytics.Upload();
    }

    public static void Purchase(string _orderID, string _category, string _name, float _localPrice, string _localCurrency, float _price, bool _isHot)
    {
        InitAttributes();
        attributes.Add("Order ID", _orderID);
        attributes.Add("Detail 1", _category);
        // Booleans are sent as the strings 1 or 0.
        attributes.Add("Hot", (_isHot ? 1 : 0).ToString());
        attributes.Add("Name", _name);

        // F formats with two decimals by default, so 4.5 becomes 4.50, using the current culture's
        // separator.
        attributes.Add("local_cash", _localPrice.ToString("F"));
        attributes.Add("local_currency", _localCurrency);

        attributes.Add("Cash", _price.ToString("F"));

        Localytics.TagEvent("Purchase", attributes);
        Localytics.Upload();

        // The dictionary is rebuilt so TagPurchased gets only the base attributes, without the
        // purchase keys added above.
        InitAttributes();
        // The cast to long drops the fraction, so a price of 4.99 is sent as 4.
        Localytics.TagPurchased(_name, _orderID, _category, (long)_price, attributes);
        Localytics.Upload();
    }

    public static void LevelUp()
    {
        InitAttributes();

        Localytics.TagEvent("Level up", attributes);
        Localytics.Upload();
    }

    public static void Item(string _typeEvent, string _itemType, string _itemName, string _detailOne, string _detailTwo, string _objectName, int _count, int _exp)
    {
        // Item, Gold, Farm, Quests, Chests, Travel and Tutorial all follow this order: base
        // attributes, their own keys, tag, upload.
        InitAttributes();

        attributes.Add("Type", _typeEvent);
        attributes.Add("Item type", _itemType);
        attributes.Add("Item name", _itemName);
        // Counts and experience go in as strings, like every attribute value.
        attributes.Add("Count", _count.ToString());
        attributes.Add("Exp", _exp.ToString());
        attributes.Add("Detail 1", _detailOne);
        attributes.Add("Detail 2", _detailTwo);
        attributes.Add("Object name", _objectName);

        Localytics.TagEvent("Items", attributes);
        Localytics.Upload();
    }

    //Gold coins

    public static void Gold(string _typeEvent, string _actionType, string _detail, string _objectName, int _gold)
    {
        InitAttributes();

        attributes.Add("Type", _typeEvent);
        attributes.Add("Action type", _actionType);
        attributes.Add("Detail", _detail);
        attributes.Add("Object name", _objectName);
        attributes.Add("Gold", _gold.ToString());

        Localytics.TagEvent("Gold", attributes);
        Localytics.Upload();
    }

    //Gold coins

    public static void Farm(string _objectType, string _objectName, string _userItems, int exp)
    {
        InitAttributes();
        attributes.Add("Object type", _objectType);
        attributes.Add("Object name", _objectName);
        attributes.Add("User items", _userItems);
        attributes.Add("Exp", exp.ToString());
        Localytics.TagEvent("Farm", attributes);
        Localytics.Upload();
    }

    /// <summary>
    /// An omitted detail is still added, as an empty string.
    /// </summary>
    public static void Death(string _reason, string _detail = "")
    {
        InitAttributes();
        attributes.Add("Reason", _reason);
        attributes.Add("Detail", _detail);
        Localytics.TagEvent("Death", attributes);
        Localytics.Upload();
    }

    //Quests

    public static void Quests(string _questName, string _status)
    {
        InitAttributes();

        attributes.Add("Quest name", _questName);
        attributes.Add("Status", _status);

        Localytics.TagEvent("Quests", attributes);
        Localytics.Upload();
    }

    //Chests

    public static void Chests(string _chestName, string _status, string _source, string _detail)
    {
        InitAttributes();

        attributes.Add("Chest name", _chestName);
        attributes.Add("Status", _status);
        attributes.Add("Source", _source);
        attributes.Add("Detail", _detail);

        Localytics.TagEvent("Chests", attributes);
        Localytics.Upload();
    }

    public static void Travel(string _from, bool _energyUse = false, bool _isFirst = false)
    {
        InitAttributes();
        attributes.Add("From", _from);
        attributes.Add("Energy Use", (_energyUse ? 1 : 0).ToString());
        attributes.Add("Is first time", (_isFirst ? 1 : 0).ToString());

        Localytics.TagEvent("Travel", attributes);
        Localytics.Upload();
    }

    public static void Tutorial(string tutorialName, int stepNumber, string stepName)
    {
        InitAttributes();
        attributes.Add("Name", tutorialName);
        attributes.Add("Step num", stepNumber.ToString());
        attributes.Add("Step name", stepName);
        Localytics.TagEvent("Tutorial", attributes);
        Localytics.Upload();
    }
}
