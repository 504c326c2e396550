/*
 * Drives one timed event location on the global map. Its icon appears on a random roll, stays for
 * a configured lifetime, and may be rolled again after a configured frequency interval. Awake
 * builds the PlayerPrefs keys from the object name. OnEnable restores the saved status and show
 * time and decides the icon's state. The Check coroutine then polls the clock to expire the icon,
 * re-roll it and refresh both countdown texts. Each saved write is mirrored into prefsStorage, and
 * while the player is on the location the icon is not expired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IventLocation : MonoBehaviour
{
    /// <summary>
    /// Copied from the object name in Awake; used to look up settings and to build every storage
    /// key.
    /// </summary>
    private string locationName;
    /// <summary>
    /// Entry matched by locationName in OnEnable, or built from the default fields when none
    /// matches; its cicleNumber is filled from PlayerPrefs.
    /// </summary>
    private IventLocationSettings locationSettings;

    public Transform locationIcon;
    /// <summary>
    /// Used only when locationsSettings has no entry for this location; the values are seconds, as
    /// they go through TimeSpan.FromSeconds.
    /// </summary>
    public float deffaultFrequency = 5;
    public float deffaultLifetime = 3;
    [Range(0, 1)]
    public float deffautlProbability = 1;

    /// <summary>
    /// Moment the icon was last raised; both lifetime and frequency are measured from it.
    /// </summary>
    private DateTime timeShow;
    private DateTime timeNow;

    /// <summary>
    /// False lets Check re-roll the location once the frequency interval has passed since timeShow.
    /// </summary>
    private bool isActive = true;

    /// <summary>
    /// Keys built in Awake from the object name plus the status or cycle suffix.
    /// </summary>
    private string raisedString;
    private string cicleString;

    public IventLocationStatus raisedStatus;

    public Text timerText;
    public Text timeToRestText;
    private readonly string showSuffix = " - show";
    private readonly string statusSuffix = " - status";
    private readonly string cicleSuffix = " - cicle";

    /// <summary>
    /// True while a show period runs, whether the roll showed or hid the icon; Check clears it when
    /// the lifetime ends, and the next pass then clears isActive.
    /// </summary>
    private bool isRised;

    /// <summary>
    /// Seconds left until the icon expires and until it can be re-rolled, recomputed on every Check
    /// pass; both go negative once passed.
    /// </summary>
    public float locLifeTime;
    public float locResTime;

    /// <summary>
    /// While set, Check does not expire the icon.
    /// </summary>
    public bool isPlayerOnLoc;

    public GlobalMap globalMap;
    public Transform playerLootIcon;
    public PlayerStatsSO playerStatsSO;

    /// <summary>
    /// Seconds between Check passes.
    /// </summary>
    public float refreshTimerFrequency = 1;

    public IventLocationsSettings locationsSettings;
    public PlayerPrefsStorage prefsStorage;

    public LocalizationDictionary localizationDictionary;

    SaveLoadResource dataReaderWriter = new SaveLoadResource();
    public RightTime rightTime;

    public PlayerLoot playerLoot;
    /// <summary>
    /// Keys are built here because Awake runs before OnEnable on the same object, so the saved
    /// status and cycle count can be read under this object's name.
    /// </summary>
    void Awake()
    {
        locationName = name;
        raisedString = name + statusSuffix;
        cicleString = name + cicleSuffix;
    }
    /// <summary>
    /// Removes the handler added in OnEnable, so a disabled location stops reacting to travel
    /// events.
    /// </summary>
    private void OnDisable()
    {
        globalMap.playerTravelToEventIslandEvent -= GlobalMap_playerTravelToEventIslandEvent;
    }
    private void GlobalMap_playerTravelToEventIslandEvent(object sender, System.EventArgs e)
    {
        if (playerStatsSO.PrevIsland() == gameObject.name)  // отвечаем на обработку события если мы на цель перемещения
        {
            PlayerTravelToLoc();
        }
    }
    /// <summary>
    /// Settings must be found before the lifetime comparison, and the status and show time must be
    /// loaded before the switch decides what to show.
    /// </summary>
    public void OnEnable()
    {
        globalMap.playerTravelToEventIslandEvent += GlobalMap_playerTravelToEventIslandEvent;
        //---присваиваем настройки------------

        locationSettings = locationsSettings.settingsList.settingList.Find(item => item.locationName == locationName);

        // The defaults are used for this object only; they are not added to the shared settings
        // list.
        if (locationSettings == null)
        {
            locationSettings = new IventLocationSettings(locationName, deffaultFrequency, deffaultLifetime, deffautlProbability);
        }
        //--присваиваем загрузки для включения\выключения----------  

        timeShow = dataReaderWriter.LoadResourceTimer(locationName + showSuffix);


        // A missing key reads as the enum value 0.
        raisedStatus = (IventLocationStatus)PlayerPrefs.GetInt(raisedString, 0);

        //--проверяем первый запуск-------------  
        timeNow = DateTime.Now;
        // если локация была занята, то вероятность
        if (raisedStatus == IventLocationStatus.PlayerInLocation && locationName != globalMap.fromLevel)
        {
            // PlayerLiveLoc compares against locResTime, which at this point holds only what Check
            // last stored for this object.
            PlayerLiveLoc();
        }



        // Occupied locations are always restored; others only while their lifetime since timeShow
        // is still running. Example: with lifetime 3 s, a timeShow 2 s ago enters the switch,
        // while one 4 s ago hides the icon instead.
        if (raisedStatus == IventLocationStatus.PlayerInLocation || timeNow - timeShow < TimeSpan.FromSeconds(locationSettings.lifetime))
        {


            switch (raisedStatus)
            {
                // A new location keeps its loaded show time, saves it back and rolls whether to
                // appear.
                case IventLocationStatus.NewLocation:
                    dataReaderWriter.SaveResourceTimer(locationName + showSuffix, timeShow);
                    prefsStorage.AddRecord(new PrefRecord(PrefType.String, locationName + showSuffix, JsonUtility.ToJson((JsonDateTime)timeShow)));
                    SetActiveWithProbability();
                    break;
                // Restored states re-apply the icon state and rewrite the same status.
                case IventLocationStatus.Hide:
                    locationIcon.gameObject.SetActive(false);
                    isRised = true;
                    PlayerPrefs.SetInt(raisedString, (int)raisedStatus);
                    prefsStorage.AddRecord(new PrefRecord(PrefType.Int, raisedString, (int)raisedStatus));
                    break;
                case IventLocationStatus.Show:
                    locationIcon.gameObject.SetActive(true);
                    isRised = true;
                    PlayerPrefs.SetInt(raisedString, (int)raisedStatus);
                    prefsStorage.AddRecord(new PrefRecord(PrefType.Int, raisedString, (int)raisedStatus));
                    break;
                case IventLocationStatus.PlayerInLocation:
                    locationIcon.gameObject.SetActive(true);
                    isRised = true;
                    isPlayerOnLoc = true;
                    PlayerPrefs.SetInt(raisedString, (int)raisedStatus);
                    prefsStorage.AddRecord(new PrefRecord(PrefType.Int, raisedString, (int)raisedStatus));
                    break;
                default:
                    break;
            }

            
        }
        else
        {
            // The icon is hidden because the lifetime is over, and the check below hands the
            // location to Check for a re-roll.
            locationIcon.gameObject.SetActive(false);
        }

        // activeInHierarchy is also false when a parent is inactive, which marks the location
        // inactive too.
        if (!locationIcon.gameObject.activeInHierarchy)
        {
            isActive = false;
        }

        SetCicleNumber();
       
        // The loop runs only while the object is active in the hierarchy, and each enable starts a
        // new one.
        StartCoroutine(Check());
    }

    /// <summary>
    /// Random.Range with floats includes both ends, so probability 1 always shows the icon and 0.25
    /// shows it in about a quarter of rolls. Only a shown result counts a new cycle. Either result
    /// sets isRised, so the lifetime countdown also covers a hidden roll.
    /// </summary>
    private void SetActiveWithProbability()
    {
        if (UnityEngine.Random.Range(0.0f, 1f) <= locationSettings.probabilityOfAppearance)
        {
            locationIcon.gameObject.SetActive(true);
            raisedStatus = IventLocationStatus.Show;
            SetNextCicleNumber();
        }
        else
        {
            locationIcon.gameObject.SetActive(false);
            raisedStatus = IventLocationStatus.Hide;
        }

        isRised = true;
       

        PlayerPrefs.SetInt(raisedString, (int)raisedStatus);
        prefsStorage.AddRecord(new PrefRecord(PrefType.Int, raisedString, (int)raisedStatus));
    }

    /// <summary>
    /// The key defaults to 0, so the first shown roll stores 1.
    /// </summary>
    private void SetNextCicleNumber()
    {
        int cicleNumber = PlayerPrefs.GetInt(cicleString, 0);
        cicleNumber++;
        locationSettings.cicleNumber = cicleNumber;
        PlayerPrefs.SetInt(cicleString, cicleNumber);
        prefsStorage.AddRecord(new PrefRecord(PrefType.Int, cicleString, cicleNumber));
    }
    /// <summary>
    /// Reads the stored count without changing it.
    /// </summary>
    private void SetCicleNumber()
    {
        locationSettings.cicleNumber = PlayerPrefs.GetInt(cicleString, 0);        
    }

    IEnumerator Check()
    {
        while (gameObject.activeInHierarchy)
        {
            //проверяем на активность, если выключены, включаем
            if (!isRised)
            {
                isActive = false;
            }

            // повторное появление
            if (!isActive)
            {

                timeNow = DateTime.Now;

                // Re-rolls only after more than frequencyOfOccurrence seconds since timeShow, and
                // never when frequency equals lifetime. Example: with frequency 5 and lifetime 3,
                // the icon shows at 0 s, hides after 3 s and is re-rolled on the first pass after
                // 5 s.
                if ((timeNow - timeShow > TimeSpan.FromSeconds(locationSettings.frequencyOfOccurrence)) && (locationSettings.frequencyOfOccurrence != locationSettings.lifetime))
                {
                    isActive = true;
                    timeShow = DateTime.Now;

                    if (locationIcon != null)
                    {
                        SetActiveWithProbability();


                        // The new show time is persisted only inside this null check.
                        dataReaderWriter.SaveResourceTimer(locationName + showSuffix, timeShow);
                        prefsStorage.AddRecord(new PrefRecord(PrefType.String, locationName + showSuffix, JsonUtility.ToJson((JsonDateTime)timeShow)));
                    }

                }

            }
            //показываем что на острове есть лут, если есть

            if (isRised && playerLoot.sceneName == locationName && playerLoot.HaveItems())
            {
                // This icon is switched off only by the expiry step below.
                playerLootIcon.gameObject.SetActive(true);
            }

            //проверяем таймер, если пора выключить то отключаем
            if (isRised && timeShow + TimeSpan.FromSeconds(locationSettings.lifetime) < DateTime.Now && !isPlayerOnLoc)
            {
                // Lifetime is over and the player is not here: both icons hide, and the next pass
                // clears isActive so the re-roll rule applies.
                isRised = false;

                
                locationIcon.gameObject.SetActive(false);
                playerLootIcon.gameObject.SetActive(false);
            }

            //подсчет таймеров
            // вывод цифр на таймер об исчезновении иконки

            
            locLifeTime = (float)(TimeSpan.FromSeconds(locationSettings.lifetime) - (DateTime.Now - timeShow)).TotalSeconds;
            // The lifetime countdown is clamped at 0 for display; the rest countdown below is not.
            // Example: lifetime 3, frequency 5, shown 4 s ago gives locLifeTime -1, displayed as
            // 0, and locResTime 1.
            timerText.text = rightTime.ToReadableString(locLifeTime < 0? 0 : locLifeTime);

            locResTime = (float)(TimeSpan.FromSeconds(locationSettings.frequencyOfOccurrence) - (DateTime.Now - timeShow)).TotalSeconds;
            timeToRestText.text = rightTime.ToReadableString(locResTime);
            

            yield return new WaitForSeconds(refreshTimerFrequency);
        }
    }

    /// <summary>
    /// The saved status lets OnEnable restore the occupied state, and isPlayerOnLoc keeps Check
    /// from expiring the icon.
    /// </summary>
    public void PlayerTravelToLoc()
    {
        raisedStatus = IventLocationStatus.PlayerInLocation;

        // запомнить что корабль на локации

        PlayerPrefs.SetInt(raisedString, (int)raisedStatus);
        prefsStorage.AddRecord(new PrefRecord(PrefType.Int, raisedString, (int)raisedStatus));

        isPlayerOnLoc = true;


    }

    /// <summary>
    /// Returns the location to Show. If locResTime is already negative, the frequency interval has
    /// passed, so the icon is hidden and timeShow restarts now, starting a new lifetime and
    /// frequency count from this moment.
    /// </summary>
    public void PlayerLiveLoc()
    {
        raisedStatus = IventLocationStatus.Show;

        // запомнить что корабль сошел с локации

        PlayerPrefs.SetInt(raisedString, (int)raisedStatus);
        prefsStorage.AddRecord(new PrefRecord(PrefType.Int, raisedString, (int)raisedStatus));

        //если время ресурса вышло тогда выключить и обnить все переменные
        if (locResTime < 0)
        {
            locationIcon.gameObject.SetActive(false);
            raisedStatus = IventLocationStatus.Hide;
            isRised = true;

            PlayerPrefs.SetInt(raisedString, (int)raisedStatus);
            prefsStorage.AddRecord(new PrefRecord(PrefType.Int, raisedString, (int)raisedStatus));

            //обновляем сейвы  
            timeShow = DateTime.Now;

            dataReaderWriter.SaveResourceTimer(locationName + showSuffix, timeShow);
            prefsStorage.AddRecord(new PrefRecord(PrefType.String, locationName + showSuffix, JsonUtility.ToJson((JsonDateTime)timeShow)));
        }

        isPlayerOnLoc = false;
    }
}
