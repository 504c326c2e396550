/*
 * When an object tagged Player enters the trigger, sets fromMap, makes both the origin and
 * destination island in the player's stats the ship scene, then loads sceneToLoading.
 */
using UnityEngine;

public class ToShipPoint : MonoBehaviour
{
    private GameManager gameManager;
    public string sceneToLoading;
    private string playerTag = "Player";
    private string gameManagerTag = "GameManager";
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == playerTag)
        {
            gameManager = GameObject.FindGameObjectWithTag(gameManagerTag).GetComponent<GameManager>();
            gameManager.scenesManager.fromMap = true;
            // PlayerManager is read from the entering object itself, so the Player-tagged collider
            // must carry that component.
            PlayerManager playerManager = other.gameObject.GetComponent<PlayerManager>();
            playerManager.currentPlayerStats.fromIsland = gameManager.scenesManager.playerShipScene;
            playerManager.currentPlayerStats.toIsland = gameManager.scenesManager.playerShipScene;
            gameManager.LoadingScene(sceneToLoading);
        }
    }
}
