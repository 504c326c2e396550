/*
 * Pans the camera over the ground plane with one-finger touch drags, and moves it to given
 * positions or heights. Update shifts the transform by the touch delta and clamps it to the
 * lowLeft–topRight box. It pauses while a DOTween move from SetCameraPos(float) is playing, while
 * isMouseOver is true, or when the touch lies left of sizeOfMenu pixels.
 */
using UnityEngine;
using DG.Tweening;

public class Dragger : MonoBehaviour
{
    public float dragScale;
    public Vector3 angle = new Vector3();
    private Vector3 deltaDrag = new Vector3();
    public Vector3 offset = new Vector3();
    private Touch touch = new Touch();
    private RaycastHit hit = new RaycastHit();
    private Vector3 nextPosition = new Vector3();
    public Vector3 lowLeft = new Vector3();
    public Vector3 topRight = new Vector3();

    public float onSwapTime;
    public CameraFollower cameraFollower;
    public BoolSO isMouseOver;

    public float windowSize;
    private float sizeOfMenu;

    private void Start()
    {
        // The menu width is authored for a 1920-pixel-wide screen: windowSize 400 on a 1080-wide
        // screen gives 225 pixels.
        sizeOfMenu = windowSize * Screen.width / 1920f;
    }

    private void OnEnable()
    {
        transform.eulerAngles = angle;
    }

    private void Update()
    {
        if (DOTween.IsTweening(transform, true))
        {
            return;
        }

        if (Input.touchCount == 0 || isMouseOver.value)
        {
            return;
        }

        touch = Input.GetTouch(0);

        if (touch.position.x < sizeOfMenu)
        {
            return;
        }

        // The signs are flipped so the view follows the finger, and screen y maps to world z.
        deltaDrag = new Vector3(-touch.deltaPosition.x, 0, -touch.deltaPosition.y) * dragScale;

        nextPosition = transform.position + deltaDrag;

        nextPosition = new Vector3(Mathf.Clamp(nextPosition.x, lowLeft.x, topRight.x), transform.position.y, Mathf.Clamp(nextPosition.z, lowLeft.z, topRight.z));

        transform.position = nextPosition;
    }

    public void SetCameraPos(Vector3 pos)
    {
        transform.position = pos + offset;
    }

    public void SetCameraPos(float y)
    {
        transform.DOMove(new Vector3(transform.position.x, y + offset.y, transform.position.z), onSwapTime);
    }
}
