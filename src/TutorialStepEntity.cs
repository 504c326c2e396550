/*
 * Describes one tutorial hint as an asset. CreateEntity stores a completion callback, spawns the
 * sequence prefab and shows it, then raises OnInitEvent. OnTriggerHandler hides that sequence,
 * runs the callback once and raises OnTriggerEvent. The other public methods act on scene objects
 * found by path: they attach an EventTrigger that calls OnTriggerHandler, toggle objects on and
 * off, or switch highlighted objects' layers through LayerChanger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

[CreateAssetMenu(fileName = "TutorialStepEntity", menuName = "Tutorial/StepEntity")]
public class TutorialStepEntity : ScriptableObject
{
    static readonly int defaultCanvasLayer = 0;


    public TutorialStep type;
    public EventSequence sequencePrefab;
    public float pauseBeforeStart = 0;

    public string[] highlightObjcetPaths;
    public string[] disabledObjectPaths;

    public string triggerPath;
    public EventTriggerType triggerEventType;

    public UnityEngine.Events.UnityEvent OnInitEvent;
    public UnityEngine.Events.UnityEvent OnTriggerEvent;


    List<GameObject> highlightedGameObejcts = null;

    protected EventTrigger CachedTriggerComponent { get; set; }
    protected EventSequence CachedSequence { get; set; }

    protected Action CompleteCallback { get; set; }

    public void OnEnable()
    {
        // A ScriptableObject outlives scenes, so the cached highlight objects are cleared when the
        // asset is loaded and looked up again on first use.
        highlightedGameObejcts = null;
    }

    public virtual void VisibleObjects(bool active)
    {
        foreach (string path in disabledObjectPaths)
        {
            // Paths that find no object are skipped.
            GameObject currentGameobject = GameObject.Find(path);
            if (currentGameobject != null)
            {
                currentGameobject.SetActive(active);
            }
        }
    }

    public virtual void ChangeLayerObjects(bool toOrigin)
    {
        InitHighlightetObjects();
        foreach (GameObject highlightedObject in highlightedGameObejcts)
        {
            // toOrigin calls ResetLayers, otherwise SetLayers; objects without a LayerChanger get
            // one added first.
            LayerChanger layerChanger = highlightedObject.GetComponent<LayerChanger>();
            if (layerChanger != null)
            {
                if (toOrigin) { layerChanger.ResetLayers(); }
                else { layerChanger.SetLayers(); }
            }
            else
            {
                layerChanger = highlightedObject.AddComponent<LayerChanger>();
                if (toOrigin) { layerChanger.ResetLayers(); }
                else { layerChanger.SetLayers(); }
            }
        }
    }

    public void InitHighlightetObjects()
    {
        //get gameObjects by names
        if (highlightedGameObejcts == null || highlightedGameObejcts.Count == 0)
        {
            highlightedGameObejcts = new List<GameObject>();
            foreach (string path in highlightObjcetPaths)
            {
                GameObject currentObj = GameObject.Find(path);
                if (currentObj != null)
                {
                    highlightedGameObejcts.Add(currentObj);
                }
            }
        }
    }

    public virtual void AddTriggerComponent()
    {
        GameObject triggerObj = GameObject.Find(triggerPath);
        if (triggerObj != null)
        {
            var entry = new EventTrigger.Entry()
            {
                eventID = triggerEventType
            };
            entry.callback.AddListener(OnTriggerHandler);
            // Each call adds a new EventTrigger; CachedTriggerComponent holds only the latest,
            // which is the one RemoveTriggerComponent cleans up.
            CachedTriggerComponent = triggerObj.AddComponent<EventTrigger>();
            CachedTriggerComponent.triggers.Add(entry);
        }
    }

    public virtual void RemoveTriggerComponent()
    {
        if (CachedTriggerComponent != null)
        {
            var entry = CachedTriggerComponent.triggers.Find(e => e.eventID == triggerEventType);
            if (entry != null)
            {
                entry.callback.RemoveListener(OnTriggerHandler);
            }
            // The component is destroyed after 0.1 seconds rather than at once.
            Destroy(CachedTriggerComponent, 0.1F);
        }
    }

    public virtual void CreateEntity(Action onCompleteCallback)
    {
        CompleteCallback = onCompleteCallback;

        // Without a sequence prefab only the callback is stored, and OnInitEvent is not raised.
        if (sequencePrefab != null)
        {
            CachedSequence = Instantiate(sequencePrefab);
            if (CachedSequence != null)
            {
                CachedSequence.StartShowSequence();
            }

            OnInitEvent.Invoke();
        }
    }

    public virtual void OnTriggerHandler(BaseEventData eventData)
    {
        // Hides the sequence once and drops the reference, so a second trigger does not hide it
        // again.
        if (CachedSequence != null)
        {
            CachedSequence.StartHideSequence();
            CachedSequence = null;
        }
        if (CompleteCallback != null)
        {
            // The callback is cleared after running, so repeated trigger events complete the step
            // only once.
            CompleteCallback.Invoke();
            CompleteCallback = null;
        }
        OnTriggerEvent.Invoke();
    }
}
