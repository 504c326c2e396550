/*
 * A ScriptableObject event channel: listeners register with it, and Raise calls every registered
 * listener. Two kinds of listener live in separate lists. Plain GameEventListener objects are
 * called with no argument. GameEventConcreteListener pairs forward to their GameEventListenerList
 * and pass along the paired event. Registering a listener that is already in its list adds
 * nothing, and for pairs that check compares by value through the Equals override.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class GameEvent : ScriptableObject
{
    private readonly List<GameEventListener> eventListeners = new List<GameEventListener>();
    private readonly List<GameEventConcreteListener> concreteListeners = new List<GameEventConcreteListener>();

    public void Raise()
    {
        // Iterating from the end lets a listener unregister itself during its own call without the
        // loop skipping the next entry.
        for (int i = eventListeners.Count - 1; i >= 0; i--)
        {
            eventListeners[i].OnEventRaised();
        }
        for (int i = concreteListeners.Count - 1; i >= 0; i--)
        {
            // The stored event is passed on, so one listener list can tell which of several events
            // fired.
            concreteListeners[i].listenerList.OnEventRaised(concreteListeners[i].gameEvent);
        }
    }

    public void RegisterListener(GameEventListener listener)
    {
        if (!eventListeners.Contains(listener))
            eventListeners.Add(listener);
    }
    public void RegisterListener(GameEventConcreteListener _listener)
    {
        if (!concreteListeners.Contains(_listener))
            concreteListeners.Add(_listener);
    }

    public void UnregisterListener(GameEventListener listener)
    {
        if (eventListeners.Contains(listener))
            eventListeners.Remove(listener);
    }
    public void UnregisterListener(GameEventConcreteListener _listener)
    {
        if (concreteListeners.Contains(_listener))
            concreteListeners.Remove(_listener);
    }
}
public class GameEventConcreteListener {
    public GameEventListenerList listenerList;
    public GameEvent gameEvent;
    public GameEventConcreteListener(GameEventListenerList _listener, GameEvent _gameEvent) {
        listenerList = _listener;
        gameEvent = _gameEvent;
    }

    /// <summary>
    /// Two pairs are equal when both fields refer to the same objects, so a freshly built pair can
    /// find and remove a registered one.
    /// </summary>
    public override bool Equals(object obj) {
        GameEventConcreteListener other = obj as GameEventConcreteListener;
        return other != null && other.listenerList == listenerList && other.gameEvent == gameEvent;
    }

    public override int GetHashCode() {
        // Hashes the same two fields that Equals compares, keeping the two consistent.
        return System.HashCode.Combine(listenerList, gameEvent);
    }
}
