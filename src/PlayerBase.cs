/// <summary>
/// Holds the player's base stats and tuning values as a JSON-serializable object kept in
/// PlayerPrefs. CreateFromJson builds it from a saved string, or from the field defaults when given
/// an empty string, and writes the result back to storage in both cases.
/// </summary>
[System.Serializable]
public class PlayerBase 
{
    /// <summary>
    /// JsonUtility does not serialize static fields, so the key stays out of the saved JSON.
    /// </summary>
    private static string playerPrefsKey = "player_base";

    public int firstLevelExpirience = 200;
    public float nextLevelMultiplier = 1.2f;

    public int playerArmor = 0;
    public float playerAttackBonus = 0;
    public float playerGatheringBonus = 0;
    public float playerCraftTimeImprovementBonus = 0;

    public float satietyDecreaseTimer = 300;
    public float thirstDecreaseTimer = 240;
    public int satietyDamage = 3; 
    public int thirstDamage = 5;
    public int satietyDecreasePickUpFrequency = 5;
    public int satietyDecreaseAttackFrequency = 3;
    public int thirstDecreasePickUpFrequency = 5;
    public int thirstDecreaseAttackFrequency = 3;

    public float addPowerTimer = 300;
    public int addPower = 1;
    public int playerMaximumHP = 100;
    public int playerMaximumPower = 100;
    public int playerMaximumSatiety = 100;
    public int playerFoodDecrement = 3;
    public int playerMaximumThirst = 100;
    public int playerWaterDecrement = 1;

    public long playerNextLevelExperience = 100;
     
    public int playerAttackPower = 7;
    public float playerAttackSpeed = 1;
    public float playerMovementSpeed = 1;
    public float playerAttackDistance = 1.75f;
    public float playerCollectDistance = 0.55f;
    public float playerDetectEnemyRadius = 10f;
    public float playerDetectResourceRadius = 6f;


    public void SaveBasePlayer()
    {
        UnityEngine.PlayerPrefs.SetString(playerPrefsKey, UnityEngine.JsonUtility.ToJson(this));
    }

    public static PlayerBase CreateFromJson(string _json = "")
    {
        PlayerBase playerBase;
        // Only an exact empty string selects the defaults; any other text is parsed as JSON.
        if(_json == string.Empty)
        {
            playerBase = new PlayerBase();
        }
        else
        {
            playerBase = UnityEngine.JsonUtility.FromJson<PlayerBase>(_json);
        }
        // Saving right after loading means the first call with an empty string stores the defaults
        // under the key.
        playerBase.SaveBasePlayer();
        return playerBase;
    }

}
