/*
 * Shows this object as an icon on a circular minimap, placed by its XZ offset from the player and
 * pinned to the rim when out of range. Init waits for the map and camera transforms, creates the
 * icon and works out the world-to-map scale; LateUpdate then moves the icon each frame, and
 * OnDestroy removes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MinimapObject : MonoBehaviour
{
    public Sprite iconSprite;
    public GameObject IconPrefab;
    public TransformSO mapTransform;
    public TransformSO minimapCameraTransform;
    public Vector3SO playerPosition;
    [Range(0,1)] public float offset;

    private GameObject minimapIcon;
    private float scale;
    private float MiniMapRadius;
    private float CameraRadius;

    private bool inited;

    private void Start()
    {
        StartCoroutine(Init());
    }

    public IEnumerator Init()
    {
        // Polls every 0.1 s until both transforms are set; LateUpdate does nothing until inited is
        // true.
        while (mapTransform.transform == null || minimapCameraTransform.transform == null)
        {
            yield return new WaitForSeconds(0.1f);
        }
        minimapIcon = Instantiate(IconPrefab, mapTransform.transform);
        minimapIcon.GetComponent<Image>().sprite = iconSprite;
        // A map 200 wide with offset 0.9 gives a rim radius of 90; an orthographic size of 50
        // gives 45, so scale is 2 map units per world unit. Offset cancels out of scale and only
        // shrinks the rim.
        MiniMapRadius = ((RectTransform) mapTransform.transform).rect.size.x / 2 * offset;
        CameraRadius = minimapCameraTransform.transform.GetComponent<Camera>().orthographicSize * offset;
        scale = MiniMapRadius / CameraRadius;

        inited = true;
    }

    private void LateUpdate()
    {
        if (!inited) return;

        Vector2 playerPos = new Vector2(playerPosition.value.x, playerPosition.value.z);
        Vector2 objectPos = new Vector2(transform.position.x,transform.position.z);

        float dist = Vector2.Distance(playerPos, objectPos);
        Vector2 iconPos = ((objectPos - playerPos) / dist);

        // With scale 2 and rim 90, an object 30 units away is drawn 60 from the centre, while one
        // 60 units away would be 120 and is held at 90 on the rim.
        if (MiniMapRadius < dist * scale)
        {
            iconPos *= MiniMapRadius;
        }
        else
        {
            iconPos *= dist * scale;
        }


        minimapIcon.transform.localPosition = iconPos;
    }

    public void OnDestroy()
    {
        if (minimapIcon != null)
        {
            Destroy(minimapIcon.gameObject);
        }
    }
}
