/*
 * Links a GameEvent asset to scene behaviour: the component is registered with Event while
 * enabled, and each time Event is raised it invokes Response.
 */
using UnityEngine;
using UnityEngine.Events;


public class GameEventListener : MonoBehaviour {
    [Tooltip("Event to register with.")]
    public GameEvent Event;

    [Tooltip("Response to invoke when Event is raised.")]
    public UnityEvent Response;

    private void OnEnable() {
        Event.RegisterListener(this);
    }

    private void OnDisable() {
        Event.UnregisterListener(this);
    }

    public void OnEventRaised() {
        Response.Invoke();
    }
}
