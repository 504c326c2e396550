using UnityEngine;
using UnityEngine.UI; // Used when Using UI elements


 /// <summary>
 /// Displays average / min fps in a given period of time (deltaTime)
 /// </summary>
public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;  // smoothed frame time
    public Text fpsText; // Show fps using UI object

    public Text minFPS; // show minimum fps found using UI object

    float minimumFPS = 300f; // internal for counting and set value first time same as best fps possible (you will never reach this or go above it as it is the limit for the scrip (300fps is VERY hard to reach for a standard user))

    private void Update()
    {
        // Exponential smoothing: each frame moves the average 10% toward the raw frame time, e.g.
        // 0.02 toward 0.03 gives 0.021.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;

        float fps = 1.0f / deltaTime;
        fpsText.text = string.Format("{0:0.0} fps", fps); // write fps

        // The minimum label updates only when a new low is found, so after ClearMinFps it keeps
        // the old value until one appears.
        if (minimumFPS > fps)     // check for new minimum fps
        {
            minimumFPS = fps; // stores new min fps

            minFPS.text = string.Format("{0:0.0} fps", minimumFPS); // write on UI
        }
    }

    public void ClearMinFps()
    {
        minimumFPS = 300f;
    }
}
