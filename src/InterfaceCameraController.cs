/*
 * Switches how the main camera and this object's canvas draw the interface. Start shows the
 * full-screen map when the current scene is the global map scene, otherwise the default view; the
 * other public methods toggle whether the Player layer is rendered. Each method looks up the main
 * camera by its tag at call time, and Awake saves the camera's rotation so OnDisable can put it
 * back.
 */
using UnityEngine;

public class InterfaceCameraController : MonoBehaviour
{
    public ScenesManager scenesManager;
    private Quaternion camQuaternion;
    string layerUI = "UI";
    string tagMainCamera = "MainCamera";
    string layerPlayer = "Player";

    // Init interface
    private void Awake()
    {
        Camera mainCam = GameObject.FindGameObjectWithTag(tagMainCamera).GetComponent<Camera>();
        camQuaternion = mainCam.gameObject.transform.rotation;
    }

    // Enable interface
    private void Start()
    {
        // Hide player and render the canvas through the main camera for full screen map
        if (scenesManager.currentScene == scenesManager.globalMapScene)
        {
            ShowMapMode();
        }
        else
        {
            DefaultShowMode();
        }
    }

    // Disable interface
    void OnDisable()
    {
        // The restore needs the main camera; with none left (its scene already gone) it is skipped.
        if(GameObject.FindGameObjectWithTag(tagMainCamera) != null)
        {
            Camera mainCam = GameObject.FindGameObjectWithTag(tagMainCamera).GetComponent<Camera>();
            mainCam.cullingMask = -1;
            // The end result is a camera that renders only the UI layer.
            mainCam.cullingMask = 1 << LayerMask.NameToLayer(layerUI);

            mainCam.gameObject.transform.rotation = camQuaternion;
        }
    }
    
    public void ShowMapMode()
    {
        Camera mainCam = GameObject.FindGameObjectWithTag(tagMainCamera).GetComponent<Camera>();
        mainCam.gameObject.transform.rotation = Quaternion.identity;

        mainCam.cullingMask = -1;
        // Starts from all layers, then clears the Player bit; if Player were layer 8, bit 256 is
        // removed from the mask.
        mainCam.cullingMask &= ~(1 << LayerMask.NameToLayer(layerPlayer));

        UnityEngine.Canvas globalMap = GetComponent<Canvas>();
        // The canvas is drawn by the main camera rather than as an overlay, so the camera's
        // rotation and culling mask apply to it.
        globalMap.renderMode = RenderMode.ScreenSpaceCamera;
        globalMap.GetComponent<Canvas>().worldCamera = mainCam;
        // Extra vertex channels are requested for the canvas's shaders in this camera-rendered
        // mode.
        globalMap.additionalShaderChannels |= AdditionalCanvasShaderChannels.Normal;
        globalMap.additionalShaderChannels |= AdditionalCanvasShaderChannels.TexCoord1;
        globalMap.additionalShaderChannels |= AdditionalCanvasShaderChannels.Tangent;
    }

    public void ShowNoPlayerMode()
    {
        Camera mainCam = GameObject.FindGameObjectWithTag(tagMainCamera).GetComponent<Camera>();
        mainCam.cullingMask = -1;
        mainCam.cullingMask &= ~(1 << LayerMask.NameToLayer(layerPlayer));
    }

    public void DefaultShowMode()
    {
        Camera mainCam = GameObject.FindGameObjectWithTag(tagMainCamera).GetComponent<Camera>();
        mainCam.cullingMask = -1;

        UnityEngine.Canvas globalMap = GetComponent<Canvas>();
        // Overlay mode draws the canvas on top without the camera, undoing ShowMapMode's render
        // mode.
        globalMap.renderMode = RenderMode.ScreenSpaceOverlay;

        CameraFollower camFollower = GameObject.FindGameObjectWithTag(tagMainCamera).GetComponent<CameraFollower>();
        camFollower.Init();

    }

    public void HidePlayer()
    {
        // Disable player view
        Camera mainCam = GameObject.FindGameObjectWithTag(tagMainCamera).GetComponent<Camera>();
        mainCam.cullingMask = -1;
        mainCam.cullingMask &= ~(1 << LayerMask.NameToLayer(layerPlayer));
    }

    public void ShowPlayer()
    {
        // Enable player view
        Camera mainCam = GameObject.FindGameObjectWithTag(tagMainCamera).GetComponent<Camera>();
        // Restores every layer, undoing HidePlayer and ShowNoPlayerMode.
        mainCam.cullingMask = -1;
    }
}
