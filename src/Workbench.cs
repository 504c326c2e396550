/*
 * Looks up what this workbench is crafting once WorkbenchManager reports IsUpdated, then hands the
 * result to the timer display. The lookup runs at start and again whenever the application
 * resumes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Workbench : MonoBehaviour
{
    public int cellIndex;
    public int floorIndex = 100;
    public WorkbenchManager workbenchManager;
    public TechnologyType technologyType;
    public int techLevel;

    public ItemInCraft itemInCraft;

    public bool showHigherRecipes;

    public OverWorkbenchTimerDisplayer timerDisplayer;

    private void Start()
    {
        GetItemInCraft();
    }

    public void GetItemInCraft()
    {
        StartCoroutine(GetItemInCraftCoroutine());
    }

    private IEnumerator GetItemInCraftCoroutine()
    {
        while (!workbenchManager.IsUpdated)
            yield return null;
        // After IsUpdated turns true, waits one more physics step before querying the manager.
        yield return new WaitForFixedUpdate();

        itemInCraft = workbenchManager.GetItemInCraft(floorIndex, cellIndex, technologyType);

        Debug.Log("Item In craft: " + (itemInCraft == null).ToString());

        timerDisplayer.item = itemInCraft;
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause)
            GetItemInCraft();
    }
}
