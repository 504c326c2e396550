/*
 * Handles one island marker on the world map. On Awake an event island takes its IventLocation
 * from its parents, and the island named as the player's ship scene waits for the
 * restorable-object data and disables itself unless the ship build is done. A tap calls OnSelect,
 * which pushes the island's name, coordinates, danger and level into the parent GlobalMap and
 * opens the travel panel unless a trip is running. GlobalMap.Initialize in turn calls
 * ShowAsCurrent, ShowAsTarget or HideIcon to set the marker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IslandManager : MonoBehaviour
{
	public ScenesManager scenesManagerSO;
	public RestorableObjects restorableObjectsSO;
	private string restShipKey = "Restorable_Ship";
	private string islandName;
	public LocalizationDictionary localizationDictionary;
	public bool isIventLoc;
	public int levelDanger;
	public int recomendedLevel;
	public Vector2 coordinateIsland;
	public Transform travelPanel;
	public Transform currentIslandMarker;
	public Sprite targetIslandSprite;
	public Sprite currentslandSprite;
	public List<Sprite> newItemSprites;
	public List<Transform> newItemsContainers;
	public List<Image> newItemIcons;
	private GlobalMap globalMap;
	public Sprite currentIcon;
	public Sprite currentBackground;
    public IventLocation locationSettings;
	public Transform enterButtonPlace;

	public TextMeshProUGUI locationName;
	public List<Transform> dangerLevelIcons;
	public Sprite dangerSprite;
	public Sprite nonDangerSprite;
	private void Awake()
	{
		if (isIventLoc)
		{
			locationSettings = GetComponentInParent<IventLocation>();
		}

		if(scenesManagerSO != null)
        {
            if (name == scenesManagerSO.playerShipScene)
            {
                StartCoroutine(GetShipStatus());
            }
        }
	}

	/// <summary>
	/// Polls once per frame until the data reports it is updated, and only then checks the ship
	/// build.
	/// </summary>
	private IEnumerator GetShipStatus()
	{
		while (!restorableObjectsSO.IsUpdated)
		{
			yield return null;
		}

		if (!restorableObjectsSO.IsBuildDone(restShipKey))
		{
			gameObject.SetActive(false);
		}
	}

	private void Start()
	{
		// Cached in Start, so OnSelect and OnCloseInfoPanel rely on Start having run.
		islandName = name;
		globalMap = gameObject.GetComponentInParent<GlobalMap>();
	}

	private void OnEnable()
	{
		SetNameAndDangerIcons();
	}
	private void SetNameAndDangerIcons()
	{
		if(locationName != null && localizationDictionary != null)
		{
			locationName.text = localizationDictionary.GetLocalizedValueName(this.name, "not localized");
		}

		if(dangerLevelIcons != null)
		{
			// A level of 0 hides every icon. Otherwise, with 5 icons and a level of 2, the first 2
			// show the danger sprite and the rest show the non-danger sprite.
			if(levelDanger == 0)
            {
				for (int i = 0; i < dangerLevelIcons.Count; i++)
				{
					dangerLevelIcons[i].gameObject.SetActive(false);
				}
			}
            else
            {
				for (int i = 0; i < dangerLevelIcons.Count; i++)
				{
					if(i >= levelDanger)
                    {
						dangerLevelIcons[i].gameObject.GetComponent<Image>().sprite = nonDangerSprite;
					}
                    else
                    {
						dangerLevelIcons[i].gameObject.GetComponent<Image>().sprite = dangerSprite;
					}
				}
			}
		}

	}

	/// <summary>
	/// Disabling the island, including when the ship check fails, also hides its marker.
	/// </summary>
	private void OnDisable()
	{
		HideIcon();
	}

	public void OnSelect()
	{
		if (!globalMap.playerStatsSO.InTravel())
		{
			globalMap.targetLevel = islandName;
			globalMap.dangerLevel = levelDanger;
			globalMap.recomendedLevel = recomendedLevel;
			globalMap.targetCoordinat = coordinateIsland;
			globalMap.currentIsland = this;
			// One container is shown per sprite and the rest are hidden: 3 containers and 2
			// sprites hide the third. newItemIcons is indexed alongside the containers.
			for (int i = 0; i < newItemsContainers.Count; i++)
			{
				if (i < newItemSprites.Count)
				{
					newItemsContainers[i].gameObject.SetActive(true);
					newItemIcons[i].sprite = newItemSprites[i];
				}
				else
				{
					newItemsContainers[i].gameObject.SetActive(false);
				}
			}
			globalMap.ShowTravelPanel(currentIcon, currentBackground);

			// The departure island keeps its current-island sprite.
			if (islandName != globalMap.fromLevel)
			{
				currentIslandMarker.gameObject.SetActive(true);
				currentIslandMarker.gameObject.GetComponent<Image>().sprite = targetIslandSprite;
			}
		}
	}

	public void ShowAsCurrent()
	{
		currentIslandMarker.gameObject.gameObject.GetComponent<MapTargeterActivator>().Init();
		currentIslandMarker.gameObject.SetActive(true);
		currentIslandMarker.gameObject.GetComponent<Image>().sprite = currentslandSprite;
	}

	public void ShowAsTarget()
	{
		currentIslandMarker.gameObject.SetActive(true);
		currentIslandMarker.gameObject.GetComponent<Image>().sprite = targetIslandSprite;
	}

	public void HideIcon()
	{
		currentIslandMarker.gameObject.SetActive(false);
	}

	public void OnCloseInfoPanel()
	{
		// Closing the panel hides the target marker unless this is the departure island.
		if (islandName != globalMap.fromLevel)
		{
			currentIslandMarker.gameObject.SetActive(false);
		}
	}
}
