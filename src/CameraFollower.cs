/*
 * Keeps the camera at a fixed rotation and offset from a followed transform. Init places it
 * relative to targetPosition on enable. Following starts only after OnPlayerWasLoaded finds the
 * Player-tagged object. In the ship scene, two animation curves sampled at Time.time add sway, and
 * the raycaster's position is published each frame.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class CameraFollower : MonoBehaviour
{
    Vector3 currentVelocity = Vector3.zero;

    public float speed_X = 100f;
    public float speed_Y = 100f;
    public Vector3SO targetPosition;
    [Range(0, 100)] public float smoothness;
    public Vector3SO Offset;
    public Vector3SO Rotation;

    Transform target;
    public Transform rayCaster;
    Vector3 rayCasterPosition;
    public Vector3SO rayCasterPositionSO;

    string playerTag = "Player";

    public string shipSceneName;


    public AnimationCurve additionalOffsex_X;
    public AnimationCurve additionalOffset_Y;

    private void OnEnable()
    {
        Init();
    }
    public void Init()
    {
        transform.rotation = Quaternion.Euler(Rotation.value);
        transform.position = targetPosition.value + Offset.value;
    }
    private void Update()
    {
        if(target == null)
        {
            return;
        }

        if (SceneManager.GetActiveScene().name == shipSceneName)
        {
            // For example, a curve value of 0.1 with speed_X 100 shifts the camera 10 units along
            // x.
            transform.position =  target.position + Offset.value + new Vector3(additionalOffsex_X.Evaluate(Time.time)*speed_X, additionalOffset_Y.Evaluate(Time.time)*speed_Y, 0) ;
        }
        else
        {
            transform.position = target.position + Offset.value;
        }

        if (rayCasterPositionSO != null)
        {
            rayCasterPositionSO.value = rayCaster.position;
        }

    }

    public void OnPlayerWasLoaded()
    {
        target = GameObject.FindGameObjectWithTag(playerTag).transform;
    }
}
