/*
 * At start, loads the cloud item list and then stamps the current player's local ID onto both the
 * cloud item list and the log list.
 */
using UnityEngine;

public class CloudController : MonoBehaviour
{
    public PlayerStatsSO playerStatsSO;
    public CloudStorage cloudStorage;
    public LogStorage logStorage;

    private void Start()
    {
        cloudStorage.LoadItems();

        cloudStorage.cloudItems.localID = playerStatsSO.playerManager.currentPlayerStats.localID;
        logStorage.logList.localID = playerStatsSO.playerManager.currentPlayerStats.localID;
    }
}
