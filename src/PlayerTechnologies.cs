/*
 * Runs a timed build for the player. StartBuild stores the recipe and starts a countdown, and
 * Update lowers it each frame and raises the timer event. At zero, Update passes the recipe's item
 * id to playerStatsSO.EndBuild. EndBuildStudied then stops the countdown, marks the matching
 * technology as Built, and raises the quest and end-of-build events. The component registers
 * itself on playerStatsSO when enabled, and its queries read the list held by the
 * PlayerTechnologiesList asset.
 */
using System;
using System.Linq;
using UnityEngine;

public class PlayerTechnologies : MonoBehaviour
{
    public TechnologiesTree technologiesTree;
    public PlayerStatsSO playerStatsSO;

    [TooltipAttribute("Event for building timer")]
    public GameEvent buildingTimerEvent;
    [TooltipAttribute("Event for start building")]
    public GameEvent startBuildingEvent;
    [TooltipAttribute("Event for end building")]
    public GameEvent endBuildingEvent;

    public PlayerTechnologiesList playerTechnologiesSO;
    public CraftRecipe recipeSO;
    public NotificationEvent notificationEndBuildingEvent;

    private DateTime currentTimer;

    private readonly string urlString = GameManager.webAddress;

    public float timeToBuild;
    private bool canBuild;

    public string playerTechKey = "player_tech_save";

    public event EventHandler onBuildEvent;
        
    private void OnEnable()
    {
        // Registering in OnEnable lets playerStatsSO reach this component, and each re-enable
        // registers it again.
        playerStatsSO.playerTechnologies = this;
    }

    public bool LearnTechnologie(int _learnedID)
    {
        CurrentPlayerTechnology currentTechnology = playerTechnologiesSO.playerTechnologies.playerTechList.FirstOrDefault(someItem => someItem.id == _learnedID);
        if (currentTechnology != null)
        {
            // As in the asset, the id itself is used as the index into the tree, and coins are
            // checked before any are spent.
            if(playerStatsSO.playerManager.currentPlayerStats.techCoin >= technologiesTree.technologies[_learnedID].coinCost)
            {
                playerStatsSO.ChangeTechCoin(-1 * technologiesTree.technologies[_learnedID].coinCost);
                currentTechnology.technologyState = TechnologyState.Studied;
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Starts the timed build of a technology recipe: timeToBuild counts down in Update, and the
    /// build ends at zero.
    /// </summary>
    public void StartBuild(CraftRecipe recipe)
    {
        recipeSO = recipe;
        // Calling StartBuild during a build replaces the recipe and restarts the countdown.
        timeToBuild = recipe.CraftTime;
        canBuild = true;
        startBuildingEvent.Raise();
    }

    private void Update()
    {
        if (!canBuild)
        {
            return;
        }
        // Counts down in seconds of frame time.
        timeToBuild -= Time.deltaTime;
        buildingTimerEvent.Raise();
        if (timeToBuild <= 0)
        {
            timeToBuild = 0;
            // The timer is held at zero, and this call repeats every frame until canBuild is
            // cleared, which EndBuildStudied does.
            playerStatsSO.EndBuild(recipeSO.ItemID);
        }
    }

    /// <summary>
    /// The technology becomes Built and rewards and events fire only when the id is in the
    /// player's list, but canBuild is cleared in any case.
    /// </summary>
    public void EndBuildStudied(int id)
    {
        canBuild = false;

        CurrentPlayerTechnology changeItemState =
            playerTechnologiesSO.playerTechnologies.playerTechList.FirstOrDefault(someItem =>
                someItem.id == id);

        if (changeItemState != null)
        {   
            changeItemState.technologyState = TechnologyState.Built;
            // Listeners receive the values 1, QuestType.Build and the technology id. The
            // null-conditional call skips the event when nothing has subscribed.
            onBuildEvent?.Invoke(this, new TechQuestEventArgs(1, QuestType.Build, changeItemState.id));
            endBuildingEvent.Raise();
            notificationEndBuildingEvent.Raise(NotificationType.EndBuilding);
        }
    }

    /// <summary>
    /// True only when an entry with this id is in the Built state. A Studied entry does not count.
    /// </summary>
    public bool DoYouHaveThisBuilding(int id)
    {
        return
            playerTechnologiesSO.playerTechnologies.playerTechList.Any(someItem => someItem.id == id && someItem.technologyState == TechnologyState.Built);
    }

    public bool DoYouHaveThisLearning(int id)
    {
        return
            playerTechnologiesSO.playerTechnologies.playerTechList.Any(someItem => someItem.id == id && someItem.technologyState == TechnologyState.Studied);
    }

    public TechnologyState StateTechnology(int id)
    {
        return
            playerTechnologiesSO.playerTechnologies.playerTechList.FirstOrDefault(someItem => someItem.id == id).technologyState;
    }
}
