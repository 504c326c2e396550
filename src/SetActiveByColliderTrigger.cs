/*
 * Turns groups of objects on or off when a collider with the given tag enters or leaves this
 * trigger.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameObjectAcriveTrigger
{
    /// <summary>
    /// SetActive applies the active flag, and SetDeactive applies its opposite.
    /// </summary>
    public GameObject gameObject;
    public bool active;

    public void SetActive()
    { gameObject.SetActive(active); }

    public void SetDeactive()
    { gameObject.SetActive(!active); }
}

public class SetActiveByColliderTrigger : MonoBehaviour
{
    public List<GameObjectAcriveTrigger> onTriggerEnter;
    public List<GameObjectAcriveTrigger> onTriggerExit;

    public string triggerTag = "Player";

    #region Debug
    public void OnTriggerEnter(Collider other)
    {
        if (other.tag == triggerTag)
        {
            for (int i = 0; i < onTriggerEnter.Count; i++)
            {
                onTriggerEnter[i].SetActive();
            }
        }
    }

    public void OnTriggerExit(Collider other)
    {
        // Exit also calls SetActive, so each exit entry's active flag is the state that object
        // gets on exit.
        if (other.tag == triggerTag)
        {
            for (int i = 0; i < onTriggerExit.Count; i++)
            {
                onTriggerExit[i].SetActive();
            }
        }
    }
    #endregion

}
