/*
 * Shows a server maintenance notice whose text comes from gameManager.checkedVersion. It also runs
 * a countdown of checkedVersion.serverTimer seconds, refreshed once a second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ServerOutOfService : MonoBehaviour
{
    public LocalizationDictionary localizationDictionarySO;
    public RightTime rightTimeSO;
    public Text subjectText;
    public Text descriptionText;
    public Text timer;

    private float totalSeconds;
    private GameManager gameManager;
    private string gameManagerTag = "GameManager";

    private void Awake()
    {
        // The GameManager is found in Awake so it is ready before OnEnable reads checkedVersion.
        gameManager = GameObject.FindGameObjectWithTag(gameManagerTag).GetComponent<GameManager>();
    }

    private void OnEnable()
    {
        subjectText.text = localizationDictionarySO.GetLocalizedValueName(gameManager.checkedVersion.description , "not localized");
        descriptionText.text = localizationDictionarySO.GetLocalizedValueDescription(gameManager.checkedVersion.description, "not localized");

        totalSeconds = gameManager.checkedVersion.serverTimer;
        // Each enable reloads the seconds and starts a new countdown coroutine.
        StartCoroutine(ShowTimer()); 
    }

    private IEnumerator ShowTimer()
    {
        while (true)
        {
            timer.text = rightTimeSO.ToReadableString(totalSeconds);
            yield return new WaitForSeconds(1);
            // The count drops after the wait, so the starting value stays on screen for the first
            // second.
            totalSeconds--;
        }
    }
}
