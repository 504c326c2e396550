/*
 * Lets one component answer several GameEvents. On enable it registers a GameEventConcreteListener
 * for each entry, and when an event is raised, OnEventRaised runs the response of the first entry
 * whose gameEvent matches.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameEventUnit {
    public GameEvent gameEvent;
    public UnityEngine.Events.UnityEvent gameResponse;
}

public class GameEventListenerList : MonoBehaviour {
    public List<GameEventUnit> gameEvents;

    private void OnEnable() {
        foreach (var item in gameEvents) {
            item.gameEvent.RegisterListener(new GameEventConcreteListener(this, item.gameEvent));
        }
    }

    private void OnDisable() {
        foreach (var item in gameEvents) {
            item.gameEvent.UnregisterListener(new GameEventConcreteListener(this, item.gameEvent));
        }
    }

    public void OnEventRaised(GameEvent _gameEvent) {
        // List.Find returns the first match, so with duplicate entries for one event only the
        // first response runs.
        gameEvents.Find(item => item.gameEvent == _gameEvent).gameResponse.Invoke();
    }
}
