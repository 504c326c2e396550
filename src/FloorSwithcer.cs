/*
 * Trigger volume that changes what is visible when the player enters or leaves it. On entry it
 * hides offTransforms and shows onTransforms. It also hides every OffType object under the same
 * root whose name is listed in offByPath, and tells floorsManager the player is on
 * enterFloorIndex. On exit it reverses all three and sets exitFloorIndex.
 */
using System.Collections.Generic;
using UnityEngine;

public class FloorSwithcer : MonoBehaviour
{
    public int enterFloorIndex;
    public int exitFloorIndex;
    public FloorsManager floorsManager;
    public List<Transform> offTransforms;
    public List<Transform> onTransforms;
    public List<string> offByPath;
    Transform tr;
    List<GameObject> gameObjects;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            SetOffTransforms(false);
            SetOnTransforms(true);
            SetObjectsByNameAndType(false);

            floorsManager.playerFloorIndex = enterFloorIndex;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            SetOffTransforms(true);
            SetOnTransforms(false);
            SetObjectsByNameAndType(true);

            floorsManager.playerFloorIndex = exitFloorIndex;
        }
    }

    public void SetOffTransforms(bool active)
    {
        for (int i = 0; i < offTransforms.Count; i++)
        {
            offTransforms[i].gameObject.SetActive(active);
        }
    }

    public void SetOnTransforms(bool active)
    {
        for (int i = 0; i < onTransforms.Count; i++)
        {
            onTransforms[i].gameObject.SetActive(active);
        }
    }

    public void SetObjectsByNameAndType(bool active) 
    {
        // Inactive objects are included so that objects hidden on entry are found again on exit;
        // every object with a listed name is switched, including duplicates.
        OffType[] parents =  transform.root.GetComponentsInChildren<OffType>(true);

        for (int i = 0; i < parents.Length; i++)
        {
            if (offByPath.Contains(parents[i].name))
            {
                parents[i].gameObject.SetActive(active);
            }
        }
    }
}
