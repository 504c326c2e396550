using UnityEngine;
using UnityEngine.SceneManagement; // For reading the active scene

/// <summary>
/// Deactivates this GameObject in Start unless the active scene's name matches activeSceneName
/// exactly; an empty name hides it in every named scene.
/// </summary>
public class DeactivateByScene : MonoBehaviour
{
    public string activeSceneName;  // Set an scene name in inspector

    private void Start()
    {
        // If the current scene isn't the name stored in "activeSceneName", then deactivate this GameObject
        if (SceneManager.GetActiveScene().name != activeSceneName)
        {
            this.gameObject.SetActive(false);
        }
    }
}
