/*
 * Runs a one-second tick for workbench listeners and syncs workbench state with the game server.
 * Start subscribes the WorkbenchManager and begins the tick. Pausing the app uploads the state and
 * resuming downloads it, with guards so that only one upload and one download run at a time. Both
 * transfers set the manager's IsUpdated to false while in flight and back to true when done,
 * whatever the result.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public delegate void GetTime();

public class WorkbenchTimer : MonoBehaviour
{
    public WorkbenchManager workbenchManager;
    public event GetTime secondLeft;
    private int counter;
    private Coroutine downloadWorkbenches;
    private Coroutine uploadWorkbenches;
    private GameManager gameManager;
    private bool startComplete;

    private void Start()
    {
        gameManager = GetComponent<GameManager>();
        secondLeft += workbenchManager.SecondLeft;
        StartCoroutine(SecondLeft());
        startComplete = true;
    }

    private IEnumerator SecondLeft()
    {
        while (true)
        {
            // The loop runs for the component's lifetime; listeners added through AddDelegate are
            // called on every tick.
            yield return new WaitForSeconds(1);
            if (secondLeft != null)
                secondLeft();
        }
    }

    public void AddDelegate(GetTime listener)
    {
        secondLeft += listener;
    }

    public void RemoveDelegate(GetTime listener)
    {
        secondLeft -= listener;
    }

    public IEnumerator DownloadWorkbenches()
    {
        workbenchManager.IsUpdated = false;
        // Waits frame by frame until a player ID is known, because the request URL needs it.
        while (GameManager.currentID == string.Empty || GameManager.currentID == null)
            yield return null;
        string url = GameManager.webAddress + "items-in-craft?localID=" + GameManager.currentID;
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log("Workbench is not downloaded successfully: " + www.isNetworkError + " " + www.isHttpError + " " + www.responseCode);
            // Only a player with no benches saved (404) starts empty; a failed request keeps the
            // local progress.
            if (www.responseCode == 404)
                workbenchManager.Clear();
        }
        else
        {
            Debug.Log("Workbench is downloaded successfully: ");
            // FromJsonOverwrite fills the existing manager's fields from the response instead of
            // creating a new object.
            JsonUtility.FromJsonOverwrite(www.downloadHandler.text, workbenchManager);
        }

        workbenchManager.IsUpdated = true;
        downloadWorkbenches = null;
    }

    public IEnumerator UploadWorkbenches()
    {
        string url = GameManager.webAddress + "items-in-craft";
        workbenchManager.IsUpdated = false;
        // The current player ID is written into the manager so that it is part of the uploaded
        // JSON.
        workbenchManager.localID = GameManager.currentID;
        string json = JsonUtility.ToJson(workbenchManager);
        byte[] jsonBytes = Encoding.UTF8.GetBytes(json);
        // Put attaches the raw JSON bytes as the body; switching the method afterward sends them
        // as a POST.
        UnityWebRequest uploader = UnityWebRequest.Put(url, jsonBytes);
        uploader.method = "POST";
        uploader.SetRequestHeader("Content-Type", "application/json");
        yield return uploader.SendWebRequest();
        if (uploader.isNetworkError || uploader.isHttpError)
            Debug.Log("Uploaded wrong: ");
        else
            Debug.Log("Uploaded");

        workbenchManager.IsUpdated = true;
        uploadWorkbenches = null;
    }

    private IEnumerator GoDownload()
    {
        // A non-null handle means a download is still running, so this call does nothing.
        if (downloadWorkbenches != null)
            yield break;

        downloadWorkbenches = StartCoroutine(DownloadWorkbenches());
    }

    public IEnumerator GoUpload()
    {
        if (uploadWorkbenches != null)
            yield break;

        uploadWorkbenches = StartCoroutine(UploadWorkbenches());
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
            StartCoroutine(GoUpload());
        else
            StartCoroutine(GoDownload());
    }

    void OnApplicationQuit()
    {
        // On quit, an upload starts only when no other transfer is running.
        if (downloadWorkbenches == null && uploadWorkbenches == null)
            uploadWorkbenches = StartCoroutine(UploadWorkbenches());
    }

}
