/*
 * Hides a harvestable resource after it is taken and shows it again once its timer has run out,
 * keeping the harvest time in PlayerPrefs so progress survives reloads. A timer equal to noRecover
 * (-1) means the resource never comes back once saved as harvested. Awake clears saves for event
 * scenes whose cycle has changed and for other non-home scenes unless the travelNote pref is set.
 * OnEnable decides from the stored time whether to show the resource, then the Check coroutine
 * watches each frame for a harvest and for the end of the timer. Loot in a child DropContainer is
 * stored under a separate key and removed once the box is emptied.
 */
using System;
using UnityEngine;

public class RecoverableResource : MonoBehaviour
{
    /// <summary>
    /// Moment the current timer started; compared with DateTime.Now to decide when to restore the
    /// resource.
    /// </summary>
    private DateTime harvestTime;
    private DateTime currentTime;
    /// <summary>
    /// True once the current harvest has been recorded, so Check saves it only once.
    /// </summary>
    private bool timerSet = false;

    public Transform resource;
    public float timer = 1.5f;

    private string nameSave;
    /// <summary>
    /// False while the resource is hidden and waiting; Check only counts down while this is false.
    /// </summary>
    private bool isActive = true;
    private string nameSaveDrop;
    private string nameSaveDropCicle;

    /// <summary>
    /// Seconds since harvestTime, refreshed by Check while the resource is waiting.
    /// </summary>
    public double timeTeResp;

    [HideInInspector]
    public DropContainer dropContainer;

    public ScenesManager scenesManager;
    public IventLocationsSettings locationsSettings;

    public bool isSaved;

    /// <summary>
    /// Timer value meaning the resource never comes back once harvested.
    /// </summary>
    public readonly float noRecover = -1f;

    public PlayerPrefsStorage prefsStorage;
    public bool savePrefToServer;

    NatureAnimationController natureAnimation;
    public bool isChest;

    private readonly string travelNote = "travelNote";

    private void Awake()
    {
        natureAnimation = GetComponent<NatureAnimationController>();

        nameSave += gameObject.scene.name + "_" + name + "_" + transform.position.x + transform.position.y + transform.position.z;
        // Loot is stored under the resource key plus "_drop", e.g. "Island_Tree_123_drop".
        nameSaveDrop = nameSave + "_drop";

        dropContainer = GetComponentInChildren<DropContainer>();


        if (scenesManager != null)
        {
            if (scenesManager.iventScene.Contains(gameObject.scene.name))
            {
                if (locationsSettings != null)
                {
                    nameSaveDropCicle = nameSave + "_cicle";
                    // 0 means no cycle has been saved yet, which the check below treats as still
                    // valid.
                    int saveCicle = PlayerPrefs.GetInt(nameSaveDropCicle, 0);

                    int needCicle = locationsSettings.settingsList.settingList.Find(item => item.locationName == gameObject.scene.name).cicleNumber;

                    // Loot saved during a different cycle of the event location is dropped
                    // together with the harvest time.
                    if (saveCicle != 0 && saveCicle != needCicle)
                    {
                        DeleteSave();
                    }
                }
            }
        }


        // Without a scenes manager the resource keeps its progress, as in the home scene.
        if (scenesManager != null && gameObject.scene.name != scenesManager.homeScene)
        {
            if (!scenesManager.iventScene.Contains(gameObject.scene.name) && PlayerPrefs.GetInt(travelNote, 0) == 0)
            {
                // Leaving a regular scene without the travelNote pref wipes its progress, so
                // resources and loot start fresh.
                DeleteSave();
            }
        }




        if (dropContainer != null)
        {
            // Runs after the deletions above, so only loot that survived them is restored.
            InitDrop();
            dropContainer.boxIsEmpty += CloseDrop;
        }



        if (savePrefToServer)
        {
            if (prefsStorage != null)
            {
                prefsStorage.PrefsLoaded += PrefsStorage_PrefsLoaded;
            }
        }
    }

    private void PrefsStorage_PrefsLoaded(object sender, EventArgs e)
    {
        // Only resources that never recover are hidden here; timed ones are handled by OnEnable
        // and Check.
        if (resource.gameObject.activeInHierarchy && timer == noRecover && PlayerPrefs.GetString(nameSave, string.Empty) != string.Empty)
        {
            resource.gameObject.SetActive(false);
            timerSet = true;
        }
    }

    private void CloseDrop(object sender, EventArgs e)
    {
        DeleteDropSave();
    }

    private void DeleteDropSave()
    {
        PlayerPrefs.DeleteKey(nameSaveDrop);
        // The harvest time under nameSave is kept, so the resource stays on its timer after its
        // loot is gone.
        PlayerPrefs.DeleteKey(nameSaveDropCicle);
    }

    private void DeleteSave()
    {
        PlayerPrefs.DeleteKey(nameSaveDrop);
        PlayerPrefs.DeleteKey(nameSaveDropCicle);
        PlayerPrefs.DeleteKey(nameSave);
    }

    private void InitDrop()
    {
        if (PlayerPrefs.GetString(nameSaveDrop, string.Empty) != string.Empty)
        {
            // SaveDrop writes only containers flagged as generated, so restored loot is saved
            // again on disable.
            dropContainer.isGenerated = true;

            AllSlotData data = JsonUtility.FromJson<AllSlotData>(PlayerPrefs.GetString(nameSaveDrop));
            dropContainer.InitSlots(data);
        }
    }

    private void OnEnable()
    {
        CollectableGameObject collectableGameObject = GetComponentInChildren<CollectableGameObject>();
        if (collectableGameObject != null)
        {
            collectableGameObject.disableResource += ColObj_disableResource;
        }

        // With no save this returns now minus timer, so the elapsed time equals timer and the
        // resource is shown. Example: timer 1.5 gives a harvest time 1.5 s ago, and 1.5 s >= 1.5
        // s.
        harvestTime = new SaveLoadResource().LoadResourceTimer(nameSave, TimeSpan.FromSeconds(timer), ref isSaved);
        currentTime = DateTime.Now;

        // Timed resources reappear once their span has passed; never-recovering ones appear only
        // while no harvest has been saved.
        if ((currentTime - harvestTime >= TimeSpan.FromSeconds(timer) && timer != noRecover) || (timer == noRecover && !isSaved))
        {
            resource.gameObject.SetActive(true);
            // Clearing the key stops an expired harvest time from being loaded again later.
            PlayerPrefs.DeleteKey(nameSave);
        }
        else
        {
            resource.gameObject.SetActive(false);
            timerSet = true;

            if (isChest)
            {
                gameObject.SetActive(false);
                // A hidden chest leaves before Check is started, since the whole object is now
                // inactive.
                return;
            }
        }

        if (!resource.gameObject.activeInHierarchy)
        {
            // A resource hidden on load resumes its countdown in Check from the loaded harvest
            // time.
            isActive = false;
        }

        StartCoroutine(Check());
    }

    private void OnDisable()
    {
        CollectableGameObject collectableGameObject = GetComponentInChildren<CollectableGameObject>();
        if (collectableGameObject != null)
        {
            collectableGameObject.disableResource -= ColObj_disableResource;
        }

        // Loot is stored each time the object is disabled, including scene unloads.
        SaveDrop();


        if (savePrefToServer)
        {
            if (prefsStorage != null)
            {
                prefsStorage.PrefsLoaded -= PrefsStorage_PrefsLoaded;
            }
        }
    }

    private void SaveDrop()
    {
        if (dropContainer != null && dropContainer.isVisible && dropContainer.isGenerated)
        {
            var slotsData = new System.Collections.Generic.List<SlotData>();
            foreach (var slot in dropContainer.loot)
            {
                var info = JsonUtility.ToJson(slot);
                var id = slot.ItemID;
                slotsData.Add(new SlotData(info, id));
            }
            var allSlots = new AllSlotData();
            allSlots.slotsData = slotsData.ToArray();

            // Unlike ControlledChest, an empty loot list is written too; CloseDrop removes the key
            // once the box is emptied.
            PlayerPrefs.SetString(nameSaveDrop, JsonUtility.ToJson(allSlots));

            if (scenesManager != null && scenesManager.iventScene.Contains(gameObject.scene.name))
            {
                if (locationsSettings != null)
                {
                    // The stored cycle lets Awake throw away this loot when the event location
                    // moves to another cycle.
                    PlayerPrefs.SetInt(
                        nameSaveDropCicle, 
                        locationsSettings.settingsList.settingList.Find(item => item.locationName == gameObject.scene.name).cicleNumber);
                }
            }
        }
    }


    void ColObj_disableResource(object sender, EventArgs e)
    {
        SaveResource();
    }


    public void SaveResource()
    {
        new SaveLoadResource().SaveResourceTimer(nameSave, DateTime.Now);

        if (savePrefToServer)
        {
            // The same harvest time is queued for the server as a JsonDateTime string, so
            // PrefsStorage_PrefsLoaded can hide the resource after a server load.
            prefsStorage.AddRecord(new PrefRecord(PrefType.String, nameSave, JsonUtility.ToJson((JsonDateTime)DateTime.Now)));
        }
    }

    public void HideResource()
    {
        // The save comes first so the harvest is stored before the object may be deactivated.
        SaveResource();
        resource.gameObject.SetActive(false);
        if (isChest)
        {
            gameObject.SetActive(false);
        }


    }


    /// <summary>
    /// Runs once per frame while the object is active and is the only place the resource comes back
    /// after a harvest.
    /// </summary>
    System.Collections.IEnumerator Check()
    {
        while (gameObject.activeInHierarchy)
        {
            if (!resource.gameObject.activeInHierarchy)
            {
                isActive = false;

                // First frame after the resource was hidden by something else: play the hit
                // animation, start the timer and save it.
                if (!timerSet)
                {
                    if (natureAnimation != null)
                    {
                        natureAnimation.HitResource();
                    }

                    harvestTime = DateTime.Now;
                    timerSet = true;
                    SaveResource();
                }
            }
            else
            {
                // A never-recovering resource that was shown before its save was found is hidden
                // again.
                if (timer == noRecover && isSaved)
                {
                    resource.gameObject.SetActive(false);
                    timerSet = true;
                }
            }



            if (!isActive && timer != noRecover)
            {

                currentTime = DateTime.Now;
                timeTeResp = (currentTime - harvestTime).TotalSeconds;
                // Example: timer 1.5 and a harvest 1.6 s ago gives 1.6 > 1.5, so the resource is
                // shown and its saved time removed.
                if (currentTime - harvestTime > TimeSpan.FromSeconds(timer))
                {
                    isActive = true;
                    harvestTime = DateTime.Now;

                    if (resource != null)
                    {
                        resource.gameObject.SetActive(true);
                        // Resetting timerSet lets the next harvest be recorded again.
                        timerSet = false;
                        PlayerPrefs.DeleteKey(nameSave);
                    }
                }
            }




            yield return null;
        }
    }
}
