/*
 * Shows a restorable object's name, image and required resource slots, and drives its build
 * button. The bottom slot views are collected and subscribed in Awake. A redraw waits until
 * restorableObjectSO.restorableObject exists and then binds the slots by index. Each slot redraw
 * raises OnDisplay, which refreshes the button text and makes the button clickable only when
 * CheckIsDone holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RestorableObjectDisplayer : MonoBehaviour
{
    public SelectedItemController selected;
    public SpriteAtlasContainer atlases;
    public LocalizationDictionary localization;
    public RestorableObjectSO restorableObjectSO;
    public Image MainImage;
    public Text objectNameText;
    public Transform BottomGrid;
    public Button BuildButton;
    public Button closeButton;
    public ShowDescriptionOfItem descriptionDisplayer;

    private List<RestoreSlotItemView> BottomList;
    private Text buttonText;

    public static Color notEnoughtColor = new Color(0.8980392f,0.3529412f,0.20784314f);
    public static Color readyColor = new Color(0.45490196f, 0.7137255f , 0.37254903f);

    void Awake()
    {
        buttonText = BuildButton.GetComponentInChildren<Text>();
        StartCoroutine(SetSlots());
    }

    public IEnumerator SetSlots()
    {
        BottomList = BottomGrid.GetComponentsInChildren<RestoreSlotItemView>().ToList();

        for (int i = 0; i < BottomList.Count; i++)
        {
            // Each time a slot redraws, SetButton re-checks completion, so the button follows the
            // items as they are added.
            BottomList[i].OnDisplayEvent += OnDisplay;
            BottomList[i].showDesctiptionEvent += descriptionDisplayer.ShowDescriptionInRestObj;
        }

        while (restorableObjectSO.restorableObject == null)
        {
            yield return null;
        }


        DisplayItems();
            
        
    }

    private void OnEnable()
    {
        DisplayItems();
    }

    public void OnDisplay(object sender,EventArgs args)
    {
        SetButton();
    }

    public void SetButton()
    {
        buttonText.text = localization.GetLocalizedValueName(restorableObjectSO.restorableObject.buildButtonString, "not localized");
        // The build button can be pressed only while CheckIsDone reports every requirement met.
        BuildButton.interactable = restorableObjectSO.restorableObject.CheckIsDone(); 
    }

    private void DisplayItems()
    {
        if (restorableObjectSO.restorableObject == null)
        {
            return;
        }
        objectNameText.text = localization.GetLocalizedValueName(restorableObjectSO.restorableObject.SaveKey,"not localized");
        MainImage.sprite = atlases.GetRestoreObjectSprite(restorableObjectSO.restorableObject.SaveKey);

        for (int i = 0; i < BottomList.Count; i++)
        {
            // BottomItems must have at least as many entries as BottomList. MaxCount is set only
            // for slots that have a requirement, and slots beyond BottomRestorableList keep their
            // previous MaxCount.
            BottomList[i].itemSlot = restorableObjectSO.restorableObject.BottomItems[i];
            if (restorableObjectSO.restorableObject.BottomRestorableList.Count > i)
            {
                BottomList[i].MaxCount = restorableObjectSO.restorableObject.BottomRestorableList[i].RequiredCount;
            }
        }

        for (int i = 0; i < BottomList.Count; i++)
        {
            BottomList[i].DisplayItem();
        }
    }

    /// <summary>
    /// Completes the build and refreshes the button state, then closes the panel through the close
    /// button's handlers.
    /// </summary>
    public void OnBuildButtonClick()
    {
        restorableObjectSO.restorableObject.CompleteBuild();
        SetButton();
        Debug.Log("Hello");
        closeButton.onClick.Invoke();

    }
}
