/*
 * Holds scene names and loads scenes through SceneManager. It tracks the scene it last switched to
 * in currentScene and the one before it in previewScene. The synchronous loads replace every open
 * scene. LoadingLevel(string) adds a scene asynchronously and keeps the operation in sceneAO, and
 * SetActive or SetPrevCurrent must then be called to update the tracked names.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


[CreateAssetMenu(menuName = "Scenes/SO")]
public class ScenesManager : ScriptableObject
{
    public string homeScene;
    public string promoScene;
    public string genderSelectScene;
    public string globalMapScene;
    public string startLoadingScene;
    public string playerShipScene;

    public List<string> gameScenes;
    public List<string> iventScene;

    public string currentScene = string.Empty;
    public string previewScene = string.Empty;

    public bool fromMap = true;

	public AsyncOperation sceneAO;
    public float loadingLevel;

    public void LoadingHomeScene()
    {
        // previewScene takes the old currentScene before currentScene is overwritten, and the
        // other loaders use the same order.
        if (homeScene != null)
        {
            SceneManager.LoadScene(homeScene);
            previewScene = currentScene;
            currentScene = homeScene;
        }
    }

    public void LoadingSameScene()
    {
        SceneManager.LoadScene(currentScene);
    }

    public void LoadingGlobalMap()
    {
        if (globalMapScene != null)
        {
            // fromMap is set to true only here, and the other loaders leave it unchanged.
            fromMap = true;
            SceneManager.LoadScene(globalMapScene);
            previewScene = currentScene;
            currentScene = globalMapScene;
        }
    }

    public void LoadingLevel(int index)
    {
        // Skips the load when the active scene already has that name, so a repeated call does not
        // reload it.
        if (SceneManager.GetActiveScene().name != gameScenes[index])
        {
            SceneManager.LoadScene(gameScenes[index]);
            previewScene = currentScene;
            currentScene = gameScenes[index];
        }
    }

    public AsyncOperation LoadingLevel(string sceneName)
    {
        sceneAO = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        return sceneAO;
    }

	public AsyncOperation UploadingLevel()
	{
		// Unloads whichever scene is active when this is called, not a named scene.
		sceneAO = SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene());
		return sceneAO;
	}

    public void SetActive(string name)
    {
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(name));
        previewScene = currentScene;
        currentScene = name;
    }

    public void SetPrevCurrent()
    {
        previewScene = currentScene;
        currentScene = SceneManager.GetActiveScene().name;
    }

    public void ReloadGame()
    {
        SceneManager.LoadScene(startLoadingScene);
    }
}
