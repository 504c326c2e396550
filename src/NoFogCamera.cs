/*
 * Turns scene fog off only while this camera renders, and afterwards restores the fog setting read
 * at Start.
 */
using UnityEngine;

public class NoFogCamera : MonoBehaviour
{
    bool doWeHaveFogInScene;

    void Start()
    {

        doWeHaveFogInScene = RenderSettings.fog;
    }

    void OnPreRender()
    {
        RenderSettings.fog = false;
    }

    void OnPostRender()
    {
        RenderSettings.fog = doWeHaveFogInScene;
    }
}
