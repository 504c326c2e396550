/*
 * Plays a full-screen intro video when the scene starts, then moves on to the gender select scene.
 * Skip goes to that scene directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartLoader : MonoBehaviour
{
    private FullScreenMovieControlMode controlMode;
    private FullScreenMovieScalingMode scalingMode;
    private string videoFile;
    private Color bgColor;
    private string fileName = "Trailer_6.mp4";

    public Text progression;

    private GameManager gameManager;

    private void Start()
    {
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>();
        bgColor = Color.black;
        controlMode = FullScreenMovieControlMode.CancelOnInput;
        scalingMode = FullScreenMovieScalingMode.AspectFit;
        // The movie plays on a black background, fitted by aspect ratio, and any input cancels it.
        StartCoroutine(StreamVideo(fileName));
    }

    System.Collections.IEnumerator StreamVideo(string video)
    {
        Handheld.PlayFullScreenMovie(video, bgColor, controlMode, scalingMode);
        yield return new WaitForEndOfFrame();
        Debug.Log("video end");
        // The scene changes after the coroutine waits until the end of the frame that started
        // playback.
        gameManager.ChangeScene(gameManager.scenesManager.genderSelectScene);
    }

    public void Skip()
    {
        gameManager.ChangeScene(gameManager.scenesManager.genderSelectScene);
    }
}
