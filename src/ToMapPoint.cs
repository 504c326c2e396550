/*
 * When an object tagged Player enters the trigger, finds the GameManager by its tag and asks it to
 * load the map scene.
 */
using UnityEngine;


public class ToMapPoint : MonoBehaviour
{
    private GameManager gameManager;
    private string playerTag = "Player";
    private string gameManagerTag = "GameManager";

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == playerTag)
        {
            gameManager = GameObject.FindGameObjectWithTag(gameManagerTag).GetComponent<GameManager>();
            gameManager.LoadingMapScene();
        }
    }
}
