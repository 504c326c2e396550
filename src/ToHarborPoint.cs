/*
 * When an object tagged Player enters the trigger, finds the GameManager by its tag, clears
 * scenesManager.fromMap, and loads sceneToLoading.
 */
using UnityEngine;

public class ToHarborPoint : MonoBehaviour
{
    private GameManager gameManager;
    public string sceneToLoading;
    private string playerTag = "Player";
    private string gameManagerTag = "GameManager";
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == playerTag)
        {
            // The manager is looked up again on every entry rather than cached once.
            gameManager = GameObject.FindGameObjectWithTag(gameManagerTag).GetComponent<GameManager>();
            gameManager.scenesManager.fromMap = false;
            gameManager.LoadingScene(sceneToLoading);
        }
    }
}
