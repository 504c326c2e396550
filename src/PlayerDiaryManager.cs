/*
 * Shows a world-space popup naming the latest diary note and keeps it turned toward the main
 * camera. ShowPopUp restarts a timer that hides the popup after lifeTimePopUp seconds without
 * raising the quest panel event. A direct HidePopUp call raises that event unless false is passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerDiaryManager : MonoBehaviour
{
    public PlayerDiary playerDiary;
    public DiaryStorage diaryStorage;
    public PlayerStatsSO playerStatsSO;

    public Transform popupCanva;
    private Transform mainCam;

    public LocalizationDictionary localization;
    public GameEvent showQuestPanel;

    public Text subjectText;

    public float lifeTimePopUp = 5f;
    Coroutine popupCoroutine;
    private Vector3 lookAtOffset;
    public float dec = 1f;
    bool showCanva = true;

    private void OnEnable()
    {
        mainCam = Camera.main.transform;
        // The popup aims at a point dec units above the camera; with dec at 1, that point is one
        // unit higher.
        lookAtOffset = new Vector3(0, dec, 0);
    }

    private void Start()
    {
        playerDiary.Load();
        // The local ID is set after Load because Load replaces the whole Diary object.
        playerDiary.playerDiary.localID = playerStatsSO.playerManager.currentPlayerStats.localID;
    }

    private void Update()
    {
        if (showCanva)
            popupCanva.LookAt(mainCam.position + lookAtOffset);
    }

    public void ShowPopUp()
    {
        popupCanva.gameObject.SetActive(true);
        // The indexer throws if the last note's ID is missing from the storage catalogue.
        subjectText.text = localization.GetLocalizedValueName(diaryStorage.diaryDictionary[playerDiary.lastNote.noteID].noteSubject, "not localized") + " ...";
        showCanva = true;
        // Stopping the previous timer gives a repeated popup its full lifetime.
        if (popupCoroutine != null)
            StopCoroutine(popupCoroutine);
        popupCoroutine = StartCoroutine(PopupCoroutine());

    }

    private IEnumerator PopupCoroutine()
    {
        yield return new WaitForSeconds(lifeTimePopUp);
        HidePopUp(false);
        popupCoroutine = null;

    }

    public void HidePopUp(bool showQPanel = true)
    {
        showCanva = false;
        popupCanva.gameObject.SetActive(false);
        if (showQPanel)
            showQuestPanel.Raise();
        if (popupCoroutine != null)
            StopCoroutine(popupCoroutine);
    }
}
