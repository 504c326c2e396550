/*
 * Stores PlayerStats as JSON in PlayerPrefs under a single key and reads it back. One overload
 * writes JSON that was serialized elsewhere. SendPlayer only returns the JSON and stores nothing.
 */
using UnityEngine;

public class SaveLoadPlayer
{
    private string playerPrefsKey = "player_save";

    public void SavePlayer(PlayerStats playerStats)
    {
        string json = JsonUtility.ToJson(playerStats);
        PlayerPrefs.SetString(playerPrefsKey, json);
    }

    public void SavePlayer(string loadedPlayer)
    {
        PlayerPrefs.SetString(playerPrefsKey, loadedPlayer);
    }

    public string SendPlayer(PlayerStats playerStats)
    {
        string json = JsonUtility.ToJson(playerStats);
        return json;
    }

    public PlayerStats LoadPlayer()
    {
        // A missing key and a stored empty string both return new default PlayerStats instead of
        // being parsed.
        if (PlayerPrefs.GetString(playerPrefsKey, string.Empty) == string.Empty)
        {
            Debug.Log("No player save!");
            return new PlayerStats();
        }
        PlayerStats playerStats = PlayerStats.CreateFromJson(PlayerPrefs.GetString(playerPrefsKey, string.Empty));
        return playerStats;
    }
}
