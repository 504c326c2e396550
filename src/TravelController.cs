/*
 * Runs a server-timed journey and a periodic power update. A journey's start time comes from the
 * server, either fetched in OnEnable or returned when StartTravel or ChangeStartTravel posts.
 * GetTime then sets currentTimer to server time and enables the countdown. Update advances that
 * clock by frame time until timeWalking seconds have passed, and then EndTraveling fires.
 * Separately, every addPowerTimer seconds the last-save time and the server time are fetched in
 * turn, and their gap becomes a power change. A new last-save is then posted, and
 * lastSaveTimeCoroutine stops those posts from overlapping.
 */
using UnityEngine;
using System;
using UnityEngine.Networking;
using System.Collections;
using System.Globalization;

public class TravelController : MonoBehaviour
{
    public PlayerStatsSO playerStatsSO;
    public ScenesManager scenesManager;
    private GameManager gameManager;
    [Tooltip("Event for traveling timer")]
    public GameEvent travelingTimerEvent;
    [Tooltip("Event for start building")]
    public GameEvent startTravelingEvent;
    [Tooltip("Event for end building")]
    public GameEvent endTravelingEvent;
    /// <summary>
    /// Server time from the last sync, which Update advances by frame time while a journey runs.
    /// </summary>
    public DateTime currentTimer;
    public float timeToArrive;
    public float percentWalking;
    public bool inTraveling;
    /// <summary>
    /// Gates the countdown in Update. Only GetTime sets it, and only once a start time is known;
    /// EndTraveling clears it.
    /// </summary>
    private bool canTravel;
    public DateTime timeStartTraveling;
    string gameManagerTag = "GameManager";
    /// <summary>
    /// Counts seconds since the last power sync. Update restarts GetPowerPoint when it reaches
    /// addPowerTimer.
    /// </summary>
    float powerTimer;
    /// <summary>
    /// These defaults are replaced in OnEnable by the values from PlayerStats.playerBase.
    /// </summary>
    float addPowerTimer=60f;
    int addPower=5;
    /// <summary>
    /// Non-null while a last-save post is in flight. Quit, pause and power syncs check it, so only
    /// one post runs at a time.
    /// </summary>
    Coroutine lastSaveTimeCoroutine;
    DateTime lastSave;
    DateTime nowTime;
    readonly string travelNote = "travelNote";

    void OnEnable()
    {
        // Needs an object tagged GameManager. Its component handles NetworkError and supplies
        // scenesManager.
        gameManager = GameObject.FindGameObjectWithTag(gameManagerTag).GetComponent<GameManager>();
        playerStatsSO.travelController = this;
        // Both fetches start before the playerBase values below are read. GetPowerPoint uses
        // addPower and addPowerTimer only after its network replies arrive, by which time those
        // values are set.
        StartCoroutine(GetStartTravelingTime());
        StartCoroutine(GetPowerPoint());
        addPowerTimer = PlayerStats.playerBase.addPowerTimer;
        addPower = PlayerStats.playerBase.addPower;
        // travelNote is set to 1 when this component is enabled outside the global map scene, and
        // StartTravel sets it back to 0.
        if (scenesManager != null)
            if (scenesManager.currentScene != scenesManager.globalMapScene)
                PlayerPrefs.SetInt(travelNote, 1);
    }

    void Start()
    {
        // A journey saved as in progress resumes here, but the countdown still waits for
        // canTravel.
        inTraveling = playerStatsSO.playerManager.currentPlayerStats.inWalking;
    }

    void Update()
    {
        if (inTraveling && canTravel)
        {
            currentTimer = currentTimer.AddSeconds(Time.deltaTime);
            // Elapsed time runs from the server start time to the advancing currentTimer. For
            // example, with timeWalking 300 and 120 seconds elapsed, timeToArrive is 180 and
            // percentWalking is 40.
            timeToArrive = Mathf.Round((playerStatsSO.playerManager.currentPlayerStats.timeWalking) - (float)Math.Abs(currentTimer.Subtract(timeStartTraveling).TotalSeconds));
            percentWalking = ((float)Math.Abs(currentTimer.Subtract(timeStartTraveling).TotalSeconds)) /
                        playerStatsSO.playerManager.currentPlayerStats.timeWalking * 100;
            // Arrival is clamped to zero and EndTraveling runs before the timer event. On that
            // frame, listeners see zero time left and inTraveling false.
            if (timeToArrive <= 0)
            {
                timeToArrive = 0;
                EndTraveling();
            }
            travelingTimerEvent.Raise();
        }
        powerTimer += Time.deltaTime;
        // The counter resets and a fresh GetPowerPoint chain starts, so the power change is worked
        // out from server timestamps and not from frame time.
        if(powerTimer>=addPowerTimer)
        {
            powerTimer = 0f;
            StartCoroutine(GetPowerPoint());
        }
    }

    void OnApplicationQuit()
    {
        if (lastSaveTimeCoroutine == null)
            lastSaveTimeCoroutine = StartCoroutine(LastSaveTimeCoroutine());
    }

    void OnApplicationPause(bool pause)
    {
        if (lastSaveTimeCoroutine == null)
            lastSaveTimeCoroutine = StartCoroutine(LastSaveTimeCoroutine());
        // Frame time does not advance while the app is paused. On resume, an active journey
        // re-reads server time into currentTimer.
        if (!pause)
            if (playerStatsSO.playerManager.currentPlayerStats.inWalking)
                StartCoroutine(GetTime());
    }

    IEnumerator GetPowerPoint()
    {
        // Reads this player's stored last-save time. On success, the chain continues with NowTime
        // and then AddPowerPoint.
        string url = $"{GameManager.webAddress}timer/last-save?localID={GameManager.currentID}";
        var www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            Debug.Log(www.responseCode);
            gameManager.NetworkError();
        }
        else
        {
            lastSave = DateTime.ParseExact(www.downloadHandler.text,
                                                "yyyy-MM-dd HH:mm:ss",
                                                 CultureInfo.InvariantCulture);
            StartCoroutine(NowTime());
        }
    }

    void AddPowerPoint()
    {
        // The gap between server time and last save, in whole seconds, is scaled by addPower per
        // addPowerTimer and truncated. For example, 150 seconds with 5 per 60 gives 12.5, which
        // becomes 12, so ChangePower receives −12.
        var seconds = Mathf.Round((float)Math.Abs(nowTime.Subtract(lastSave).TotalSeconds));
        playerStatsSO.ChangePower((-1) * (int)(addPower * (seconds/addPowerTimer)));
        // After the power change, a new last-save is posted unless one is already in flight.
        if (lastSaveTimeCoroutine == null)
            lastSaveTimeCoroutine = StartCoroutine(LastSaveTimeCoroutine());
    }

    IEnumerator LastSaveTimeCoroutine()
    {
        string url = $"{GameManager.webAddress}timer/last-save";
        WWWForm form = new WWWForm();
        form.AddField("localID", playerStatsSO.playerManager.currentPlayerStats.localID);
        var www = UnityWebRequest.Post(url,form);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            gameManager.NetworkError();
        }
        // Cleared after success and after failure alike, so later triggers can post again.
        lastSaveTimeCoroutine = null;
    }

    IEnumerator NowTime()
    {
        var www = new WWW(GameManager.webAddress + "time");
        yield return www;
        if (www.isDone)
        {
            nowTime = DateTime.ParseExact(www.text,
                                          "yyyy-MM-dd HH:mm:ss",
                                           CultureInfo.InvariantCulture);
            AddPowerPoint();
        }
        else
        {
            gameManager.NetworkError();
            Debug.Log(www.error);
        }
    }

    public void StartTravel(float timeTravel)
    {
        // The flags and timeWalking are set at once. Update still does not count down until the
        // server returns the start time and GetTime sets canTravel.
        inTraveling = true;
        playerStatsSO.playerManager.currentPlayerStats.timeWalking = timeTravel;
        playerStatsSO.playerManager.currentPlayerStats.inWalking = true;
        PlayerPrefs.SetInt(travelNote, 0);
        StartCoroutine(StartTraveling());
    }

    public void ChangeStartTravel(int _seconds)
    {
        // Ignored when no journey is active. Otherwise the server's reply replaces
        // timeStartTraveling, and GetTime then resyncs the clock.
        if(inTraveling)
            StartCoroutine(ChangeStartTraveling(_seconds));
    }

    void EndTraveling()
    {
        canTravel = false;
        inTraveling = false;
        // The arrival state is recorded before endTravelingEvent fires: fromMap is set, and the
        // target island becomes the previous island.
        gameManager.scenesManager.fromMap = true;
        playerStatsSO.playerManager.currentPlayerStats.inWalking = false;
        playerStatsSO.SetPrevIsland(playerStatsSO.TargetIsland());
        endTravelingEvent.Raise();
    }

    IEnumerator StartTraveling()
    {
        string url = $"{GameManager.webAddress}timer/walking";
        WWWForm form = new WWWForm();
        form.AddField("localID", playerStatsSO.playerManager.currentPlayerStats.localID);
        var www = UnityWebRequest.Post(url, form);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            Debug.Log(www.responseCode);
            Debug.Log(www.uploadHandler);
            gameManager.NetworkError();
        }
        else
        {
            timeStartTraveling = DateTime.ParseExact(www.downloadHandler.text,
                                           "yyyy-MM-dd HH:mm:ss",
                                            CultureInfo.InvariantCulture);
            StartCoroutine(GetTime());
        }
    }

    IEnumerator ChangeStartTraveling(int _seconds)
    {
        string url = $"{GameManager.webAddress}timer/walking";
        WWWForm form = new WWWForm();
        form.AddField("localID", playerStatsSO.playerManager.currentPlayerStats.localID);
        form.AddField("seconds", _seconds);
        var www = UnityWebRequest.Post(url, form);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            gameManager.NetworkError();
        }
        else
        {
            timeStartTraveling = DateTime.ParseExact(www.downloadHandler.text,
                                           "yyyy-MM-dd HH:mm:ss",
                                            CultureInfo.InvariantCulture);
            StartCoroutine(GetTime());
        }
    }

    IEnumerator GetStartTravelingTime()
    {
        // The localID comes from the PlayerManager on this object. GetTime runs whether or not the
        // request succeeds, and on failure timeStartTraveling keeps its earlier value.
        string url = $"{GameManager.webAddress}timer/walking?localID={GetComponent<PlayerManager>().currentPlayerStats.localID}";
        var www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            gameManager.NetworkError();
        }
        else
        {
            timeStartTraveling = DateTime.ParseExact(www.downloadHandler.text,
                                           "yyyy-MM-dd HH:mm:ss",
                                            CultureInfo.InvariantCulture);
        }
        StartCoroutine(GetTime());
    }

    IEnumerator GetTime()
    {
        var www = new WWW(GameManager.webAddress + "time");
        yield return www;
        if (www.isDone)
        {
            try
            {
                // Resyncs currentTimer to server time. If the reply is in another format, the try
                // logs the exception instead of letting it end the coroutine.
                currentTimer = DateTime.ParseExact(www.text,
                                      "yyyy-MM-dd HH:mm:ss",
                                       CultureInfo.InvariantCulture);
                // Without an active journey, only the clock is updated and no start event is
                // raised; without a start time held, the countdown is not started.
                if (inTraveling)
                {
                    startTravelingEvent.Raise();
                    canTravel = timeStartTraveling != default(DateTime);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }

        }
        else
        {
            gameManager.NetworkError();
            Debug.Log(www.error);
        }
    }
}
