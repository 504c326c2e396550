/*
 * Drives the world-map screen and the trip between islands. On enable it finds the GameManager by
 * tag, and Initialize marks the departure island as current and the destination as target, then
 * either shows the running route with a moving icon or resets to the idle state.
 * IslandManager.OnSelect fills targetLevel, the coordinates and the danger values before calling
 * ShowTravelPanel, whose raft or gold buttons hand the trip to playerStatsSO. SetTimerText moves
 * the icon along the Bezier path and refreshes the remaining time. The bottom button is green (go
 * back to the current location) or yellow (pay energy to finish the trip early).
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GlobalMap : MonoBehaviour
{
	/// <summary>
	/// Set only in OnEnable, so Initialize and GoToCurrentLocation depend on OnEnable having run
	/// first.
	/// </summary>
	GameManager gameManager;

	public LocalizationDictionary localizationDictionary;
	public PlayerStatsSO playerStatsSO;
	public RightTime rightTime;
	public string fromLevel;
	public Vector2 fromCoordinat;
	public string targetLevel;
	public Vector2 targetCoordinat;
	public Text timerText;
	public Text timerGoldText;
	/// <summary>
	/// Distance between fromCoordinat and targetCoordinat, truncated to an int by ShowTravelPanel;
	/// it is the raft trip time and, divided by energyTravelTimeCoef, the gold trip time.
	/// </summary>
	public int timeToTravel;
	private float timeTravel;
	/// <summary>
	/// timeToTravel / energyCoef in integer division: 100 / 7 gives 14, and any trip under 7 gives
	/// 0, which makes OtherIsland hide the speed button.
	/// </summary>
	public int costFastRun;
	/// <summary>
	/// Recomputed by SetTimerText from the time left and never below 1; this is what the mid-trip
	/// speed-up charges.
	/// </summary>
	private int costConcreteMomentRun;
	public int energyCoef = 7;
	public int energyTravelTimeCoef = 30;
	public Transform bottomButton;
	public Sprite yellowSprite;
	public Color yellowColor;
	public Sprite greenSprite;
	public Color greenColor;
	/// <summary>
	/// True while the bottom button offers the mid-trip speed-up; GoToCurrentLocation branches on
	/// it.
	/// </summary>
	private bool isYellowButton;
	public Transform iconBottomButton;
	public Text travelCost;
	public Text descriptionBottomButton;
	public Transform locationPanel;
	public Transform locationSpeedButton;
	public Text costTextInButton;
	public Transform locationSlowButton;
	public List<Text> locationName;
	public Text location_description;
	public Image locationImage;
	public Image locationBackground;
	public int dangerLevel;
	public List<Transform> dangerLevelLine;
	public Text recomendedLevelText;
	public Sprite spriteDanger;
	public Sprite spriteNormal;
	public int recomendedLevel;
	public Transform pathContainer;
	public Transform mapIconTransform;
	public Text mapIconTimerText;
	private bool showPath;
	private BezierCurves bezierCurvesPath;
	private GameObject mapCurrentIcon;
	/// <summary>
	/// Set when a trip is paid with energy, so Initialize hides the bottom button instead of
	/// offering a second speed-up.
	/// </summary>
	private bool inGold;
	[HideInInspector]
	public IslandManager currentIsland;
	public Transform mapContainer;
	private string speedUp = "_map_speed_up";
	private string backDesc = "_map_back_to_location";
	private string targetText = "_map_select_location";
	private IslandManager fromManager;
	private IslandManager toManager;
	public Transform contentContainer;
	/// <summary>
	/// Makes CenterOnPlayer act only once; nothing in this class clears it, so later Initialize
	/// calls keep the player's scroll position.
	/// </summary>
	private bool setCenter;
	public Transform eventLocPosition;
	/// <summary>
	/// Raised by Initialize when the previous island is one of the event scenes.
	/// </summary>
	public event System.EventHandler playerTravelToEventIslandEvent;
	private Vector3 lowerPoint;
	private Vector3 upperPoint;
	private string gameManagerTag = "GameManager";
	
	private void OnEnable()
	{
		gameManager = GameObject.FindGameObjectWithTag(gameManagerTag).GetComponent<GameManager>();
		Initialize();
	}

	/// <summary>
	/// Negates the island's anchored position so the content scrolls it to the anchor point: an
	/// island at (300, -120) puts the content at (-300, 120).
	/// </summary>
	private void CenterOnPlayer(Transform _transform)
    {
		if (!setCenter)
        {
			setCenter = true;
			RectTransform islandPosition = _transform.gameObject.GetComponent<RectTransform>();
			RectTransform content = contentContainer.gameObject.GetComponent<RectTransform>();
			content.anchoredPosition = new Vector2(- 1 * islandPosition.anchoredPosition.x, - 1 * islandPosition.anchoredPosition.y);
		}
	}

	/// <summary>
	/// Scales the rect size by lossyScale and centers it on the world position: a 100x50 rect with
	/// scale 2 at (500, 300) gives a 200x100 rect starting at (400, 250). The result matches the
	/// rect only when its pivot is centered.
	/// </summary>
	public static Rect RectTransformToScreenSpace(RectTransform transform)
	{
		Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
		return new Rect((Vector2)transform.position - (size * 0.5f), size);
	}

	public void Initialize()
	{
		if (gameManager.scenesManager.iventScene.Contains(playerStatsSO.PrevIsland()))
		{
			if(playerTravelToEventIslandEvent != null)
				playerTravelToEventIslandEvent(this, new System.EventArgs());
		}

		bottomButton.gameObject.SetActive(true);
		fromLevel = playerStatsSO.PrevIsland();
		targetLevel = playerStatsSO.TargetIsland();

		// Marks each island child exactly once. The departure island counts as current only when
		// no trip is running, so during a trip it falls through to the target check or is hidden.
		IslandManager[] islandManagers = gameObject.GetComponentsInChildren<IslandManager>();
		foreach (IslandManager island in islandManagers)
		{
			if (island.name == fromLevel && gameManager.playerStatsSO.InTravel() == false)
			{
				fromManager = island;
				fromCoordinat = island.coordinateIsland;
				island.ShowAsCurrent();
				// The first event scene is centered through eventLocPosition rather than through
				// its own transform.
				if (island.name == gameManager.scenesManager.iventScene[0])
				{
					CenterOnPlayer(eventLocPosition);
                }
                else
                {
					CenterOnPlayer(island.gameObject.transform);
				}
				
			}
			else if (island.name == targetLevel && island.name != fromLevel)
			{
				toManager = island;
				island.ShowAsTarget();

				if (island.name == gameManager.scenesManager.iventScene[0])
				{
					CenterOnPlayer(eventLocPosition);
				}
				else
				{
					CenterOnPlayer(island.gameObject.transform);
				}
			}
			else
			{
				island.HideIcon();
			}
		}

		if (gameManager.playerStatsSO.InTravel())
		{
			// A trip paid in gold shows no bottom button. Otherwise SetYellowButton reads
			// toManager, which the loop above set only if the target island was found.
			if (inGold)
			{
				bottomButton.gameObject.SetActive(false);
			}
			else
			{
				SetYellowButton();
			}

			showPath = true;

			foreach (Text nameText in locationName)
			{
				// During a trip the title comes from the player stats' toIsland, not from
				// targetLevel.
				nameText.text = localizationDictionary.GetLocalizedValueName(gameManager.playerStatsSO.playerManager.currentPlayerStats.toIsland,"not localized");
			}

			foreach (Transform child in pathContainer)
			{
				// Route children are matched by the exact name "from _-_ target", so each
				// direction needs its own child.
				if (child.gameObject.name == fromLevel + " _-_ " + targetLevel)
				{
					child.gameObject.SetActive(true);
					bezierCurvesPath = child.gameObject.GetComponent<BezierCurves>();
					if (mapCurrentIcon == null)
					{
						mapIconTransform.position = bezierCurvesPath.bezierPath[0];
						mapIconTransform.gameObject.SetActive(true);
						Canvas iconCanvas = mapIconTransform.gameObject.GetComponent<Canvas>();
						// The override makes the icon's canvas draw by its own sorting layer
						// instead of its parent's.
						iconCanvas.overrideSorting = true;
						iconCanvas.sortingLayerID = 3;
					}
				}
			}
		}
		else
		{
			SetGreenButton();

			showPath = false;
			bezierCurvesPath = null;

			foreach (Text nameText in locationName)
			{
				nameText.text = localizationDictionary.GetLocalizedValueName(targetText, "not localized");
			}

			// In the idle state every route is hidden and the travelling icon is removed.
			foreach (Transform child in pathContainer)
			{
				child.gameObject.SetActive(false);
			}
			mapIconTransform.gameObject.SetActive(false);
			Destroy(mapCurrentIcon);
			mapCurrentIcon = null;
		}

	}

	public void SetTimerText()
	{
		// The cast binds to timeToArrive before the integer division: 20 left gives 20 / 7 = 2,
		// while 5 left gives 0, which is raised to 1.
		costConcreteMomentRun = (int)playerStatsSO.travelController.timeToArrive / energyCoef;
		if (costConcreteMomentRun < 1)
		{
			costConcreteMomentRun = 1;
		}
		travelCost.text = costConcreteMomentRun.ToString();
		if (showPath && bezierCurvesPath != null)
		{
			// percentWalking is used as a fractional index into bezierPath. For 42.3 the indices
			// are 42 and 43 and the blend is 0.3, so the path needs an entry at the ceiling of
			// percentWalking.
			int lowerIndex = (int)System.Math.Truncate(playerStatsSO.travelController.percentWalking);
			int upperIndex = (int)System.Math.Ceiling(playerStatsSO.travelController.percentWalking);
			// Both points are raised 5 units on y so the icon sits above the drawn line.
			lowerPoint = new Vector3(bezierCurvesPath.bezierPath[lowerIndex].x, bezierCurvesPath.bezierPath[lowerIndex].y + 5, bezierCurvesPath.bezierPath[lowerIndex].z);
			upperPoint = new Vector3(bezierCurvesPath.bezierPath[upperIndex].x, bezierCurvesPath.bezierPath[upperIndex].y + 5, bezierCurvesPath.bezierPath[upperIndex].z);
			mapIconTransform.position = Vector3.Lerp(lowerPoint, upperPoint, (playerStatsSO.travelController.percentWalking - (float)System.Math.Truncate(playerStatsSO.travelController.percentWalking)));

			mapIconTimerText.text = rightTime.ToReadableString(playerStatsSO.travelController.timeToArrive);
		}
	}

	/// <summary>
	/// Tells the departure event location that the player left it, then rebuilds the map through
	/// Initialize.
	/// </summary>
	public void HideTimerPanel()
	{
		foreach (Transform item in mapContainer)
		{
			if (item.gameObject.name == fromLevel)
            {
				IventLocation currentIventLocation = item.gameObject.GetComponentInChildren<IslandManager>().locationSettings;
				if(currentIventLocation != null)
                {
					currentIventLocation.PlayerLiveLoc();
				}
			}
		}

		Initialize();
	}

	/// <summary>
	/// While travelling it buys the rest of the trip; otherwise it flags the map as the source and
	/// loads the departure scene.
	/// </summary>
	public void GoToCurrentLocation()
	{
        if (isYellowButton)
        {
            GoToNewSceneByGoldInConcreteMomemt();
		}
		else
		{
            gameManager.scenesManager.fromMap = true;
            gameManager.LoadingScene(fromLevel);
        }
	}

	public void GoToNewSceneByRaft()
	{
		// An event location that expires before the raft would arrive closes the panel and opens
		// the energy popup instead of starting the trip.
		if (currentIsland.isIventLoc && currentIsland.locationSettings.locLifeTime < timeToTravel)
		{
			locationPanel.gameObject.SetActive(false);
			Initialize();
			transform.GetComponentInParent<PopUpController>().AddEnergy();
		}
		else
		{
			// IsIslandTraveled is read before TryAddIsland, so the report reflects the state
			// before this trip. The target is set before StartTravel begins the timer.
			LocReporter.Travel(fromLevel, false, playerStatsSO.IsIslandTraveled(fromLevel));
			playerStatsSO.TryAddIsland(fromLevel);
			timeTravel = timeToTravel; 
			playerStatsSO.SetTargetIsland(targetLevel);
			playerStatsSO.StartTravel(timeTravel);

			locationPanel.gameObject.SetActive(false);
			inGold = false;

			if (currentIsland.isIventLoc)
			{
				currentIsland.locationSettings.PlayerTravelToLoc();
			}
		}
	}

	public void GoToNewSceneByGold()
	{
		// Same expiry test as the raft, but against the shortened gold time: 600 / 30 gives 20.
		if (currentIsland.isIventLoc && currentIsland.locationSettings.locLifeTime < timeToTravel / energyTravelTimeCoef)
		{
			locationPanel.gameObject.SetActive(false);
			Initialize();
			transform.GetComponentInParent<PopUpController>().AddEnergy();
		}
		else if (playerStatsSO.playerManager.currentPlayerStats.playerCurrentPower >= costFastRun)
		{
			LocReporter.Travel(fromLevel, true, playerStatsSO.IsIslandTraveled(fromLevel));
			playerStatsSO.TryAddIsland(fromLevel);
			// The button is hidden at once, and inGold keeps it hidden on the next Initialize.
			bottomButton.gameObject.SetActive(false);
			timeTravel = timeToTravel / energyTravelTimeCoef;
			playerStatsSO.SetTargetIsland(targetLevel);
			playerStatsSO.ChangePower(costFastRun);
			playerStatsSO.StartTravel(timeTravel);

			locationPanel.gameObject.SetActive(false);
			inGold = true;

			if (currentIsland.isIventLoc)
			{
				currentIsland.locationSettings.PlayerTravelToLoc();
			}
		}
		else
		{
			// Reached when the player's power is below costFastRun.
			locationPanel.gameObject.SetActive(false);
			Initialize();
			transform.GetComponentInParent<PopUpController>().AddEnergy();
		}

	}

	public void GoToNewSceneByGoldInConcreteMomemt()
	{
		if (playerStatsSO.playerManager.currentPlayerStats.playerCurrentPower >= costConcreteMomentRun)
		{
			inGold = true;
			bottomButton.gameObject.SetActive(false);
			// Moves the start time back so the shortened trip keeps the same progress. With
			// timeWalking 600 and 50 percent done, the start becomes now minus 10 seconds and the
			// total becomes 20, which is still 50 percent.
			float percentComplete = playerStatsSO.travelController.percentWalking;
			System.DateTime oldStart = playerStatsSO.travelController.timeStartTraveling;
			playerStatsSO.travelController.timeStartTraveling = playerStatsSO.travelController.currentTimer - System.TimeSpan.FromSeconds((double)((playerStatsSO.playerManager.currentPlayerStats.timeWalking * (percentComplete / 100)) / energyTravelTimeCoef));
			// The server keeps the trip's start, so the shift goes there too, as the ad speed-up's does.
			playerStatsSO.travelController.ChangeStartTravel((int)(oldStart - playerStatsSO.travelController.timeStartTraveling).TotalSeconds);
			// Must run after the start is shifted, because that step reads the old timeWalking.
			playerStatsSO.playerManager.currentPlayerStats.timeWalking = playerStatsSO.playerManager.currentPlayerStats.timeWalking / energyTravelTimeCoef;
			playerStatsSO.ChangePower(costConcreteMomentRun);
			locationPanel.gameObject.SetActive(false);
		}
        else
        {
			transform.GetComponentInParent<PopUpController>().AddEnergy();
		}

	}

	public void ShowTravelPanel(Sprite icon, Sprite background)
	{
		foreach (Transform child in pathContainer)
		{
			// Shows the route between the current pair so the player can see it while choosing.
			if (child.gameObject.name == fromLevel + " _-_ " + targetLevel)
			{
				child.gameObject.SetActive(true);
			}
		}

		if (icon != null)
		{
			locationImage.sprite = icon;
		}
		if (background != null)
		{
			locationBackground.sprite = background;
		}
		// Example: from (0,0) to (300,400) gives 500, a fast cost of 71 and a gold timer of 16.
		timeToTravel = (int)Vector2.Distance(fromCoordinat, targetCoordinat);
		costFastRun = timeToTravel / energyCoef;

		locationPanel.gameObject.SetActive(true);

		// Picking the island the player is on hides both travel buttons.
		if (targetLevel == fromLevel)
		{
			SameIsland();
		}
		else
		{
			OtherIsland();
			// A zero-length trip hides the timer instead of showing zero.
			if(timeToTravel == 0)
            {
				timerText.gameObject.SetActive(false);
            }
            else
            {
				timerText.gameObject.SetActive(true);
				timerText.text = rightTime.ToReadableString(timeToTravel);
			}
			timerGoldText.text = rightTime.ToReadableString(timeToTravel / energyTravelTimeCoef);
		}
		foreach (Text nameText in locationName)
		{
			nameText.text = localizationDictionary.GetLocalizedValueName(targetLevel, "not localized");
		}
		location_description.text = localizationDictionary.GetLocalizedValueDescription(targetLevel, "not localized");

		// The first dangerLevel bars get the danger sprite and the rest get the normal sprite.
		for (int i = 0; i < dangerLevelLine.Count; i++)
		{
            if (i < dangerLevel)
			{
				dangerLevelLine[i].GetComponent<Image>().sprite = spriteDanger;
			}
			else
			{
				dangerLevelLine[i].GetComponent<Image>().sprite = spriteNormal;
			}
		}
		recomendedLevelText.text = recomendedLevel.ToString();
	}

	private void SameIsland()
	{
		locationSpeedButton.gameObject.SetActive(false);
		locationSlowButton.gameObject.SetActive(false);

	}

	/// <summary>
	/// Hides the bottom button while the travel panel is open.
	/// </summary>
	private void OtherIsland()
	{
		locationSlowButton.gameObject.SetActive(true);
		if (costFastRun == 0)
		{
			locationSpeedButton.gameObject.SetActive(false);
		}
		else
		{
			locationSpeedButton.gameObject.SetActive(true);
			costTextInButton.text = costFastRun.ToString();
		}

		bottomButton.gameObject.SetActive(false);

	}

	/// <summary>
	/// Uses fromManager, which Initialize sets only when no trip is running, so it is called only
	/// from that branch.
	/// </summary>
	private void SetGreenButton()
	{
		isYellowButton = false;
		bottomButton.transform.position = fromManager.enterButtonPlace.position;
		bottomButton.gameObject.GetComponent<Image>().sprite = greenSprite;
		iconBottomButton.gameObject.SetActive(false);
		travelCost.gameObject.SetActive(false);
		descriptionBottomButton.color = greenColor;
		descriptionBottomButton.text = localizationDictionary.GetLocalizedValueName(backDesc, "not localized");
	}

	/// <summary>
	/// Shows costFastRun first; SetTimerText later overwrites travelCost with the cost of the time
	/// left.
	/// </summary>
	private void SetYellowButton()
	{
		isYellowButton = true;
		bottomButton.transform.position = toManager.enterButtonPlace.position;
		bottomButton.gameObject.GetComponent<Image>().sprite = yellowSprite;
		iconBottomButton.gameObject.SetActive(true);
		travelCost.gameObject.SetActive(true);
		descriptionBottomButton.color = yellowColor;
		descriptionBottomButton.text = localizationDictionary.GetLocalizedValueName(speedUp, "not localized");
		travelCost.text = costFastRun.ToString();
	}
}
