/*
 * When an object tagged Player enters the trigger, finds the GameManager by tag, sets
 * scenesManager.fromMap to true, and loads sceneToLoading.
 */
using UnityEngine;

public class ToIslandPoint : MonoBehaviour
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
            gameManager.LoadingScene(sceneToLoading);
        }
    }
    /// <summary>
    /// Runs the same steps with no tag check or trigger, so it loads the scene whenever it is
    /// called.
    /// </summary>
    public void Test() {
        gameManager = GameObject.FindGameObjectWithTag(gameManagerTag).GetComponent<GameManager>();
            gameManager.scenesManager.fromMap = true;
            gameManager.LoadingScene(sceneToLoading);
    }
}
