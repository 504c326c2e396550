/*
 * Keeps the player's state for each technology in an asset and spends tech coins to move a
 * technology to Studied. Create builds one entry for each technology in the tree, keyed by that
 * technology's id. Init replaces the list from JSON and falls back to Create when the result has
 * no entries. The queries then look up entries by id, but costs are read from the tree by
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Technogies/Create PlayerTechnologiesList", fileName = "PlayerTechnologiesList")]
public class PlayerTechnologiesList : ScriptableObject
{
    public TechnologiesTree technologiesTreeSO;
    public PlayerStatsSO playerStatsSO;

    public PlayerTechList playerTechnologies = new PlayerTechList();

    public void Create()
    {
        playerTechnologies.playerTechList.Clear();
        // Stamps the list with the current GameManager id before the entries are rebuilt.
        playerTechnologies.localID = GameManager.currentID;
        for (int i = 0; i < technologiesTreeSO.technologies.Count; i++)
        {
            playerTechnologies.playerTechList.Add(new CurrentPlayerTechnology(technologiesTreeSO.technologies[i].id));
        }
    }

    public void Init(string _json)
    {
        playerTechnologies.playerTechList.Clear();
        // An empty save parses to null; the cleared list is kept and rebuilt below.
        playerTechnologies = JsonUtility.FromJson<PlayerTechList>(_json) ?? playerTechnologies;
        if (playerTechnologies.playerTechList.Count == 0)
        {
            Create();
        }
    }

    public bool LearnTechnologie(int _learnedID)
    {
        CurrentPlayerTechnology currentTechnology = playerTechnologies.playerTechList.FirstOrDefault(someItem => someItem.id == _learnedID);
        if (currentTechnology != null)
        {
            // The cost is read from the tree using the id as a list index, so tree ids must match
            // their positions. An id that is not in the player's list returns false before any
            // coins are checked.
            if(playerStatsSO.playerManager.currentPlayerStats.techCoin >= technologiesTreeSO.technologies[_learnedID].coinCost)
            {
                playerStatsSO.ChangeTechCoin(-1 * technologiesTreeSO.technologies[_learnedID].coinCost);
                // Coins are taken before the state changes. If the player has too few coins,
                // nothing changes and the method returns false.
                currentTechnology.technologyState = TechnologyState.Studied;
                return true;
            }
            return false;
        }
        return false;
    }

    public bool DoYouHaveThisLearning(int id)
    {
        return
            playerTechnologies.playerTechList.Any(someItem => someItem.id == id && someItem.technologyState == TechnologyState.Studied);
    }

    /// <summary>
    /// Returns the state of the first entry that has this id.
    /// </summary>
    public TechnologyState StateTechnology(int id)
    {
        return
            playerTechnologies.playerTechList.FirstOrDefault(someItem => someItem.id == id).technologyState;
    }
}

/// <summary>
/// The serialized form that Init reads: an id string plus the entries.
/// </summary>
[Serializable]
public class PlayerTechList
{
    public string localID;
    public List<CurrentPlayerTechnology> playerTechList;
}
