/*
 * Provides panel buttons that change the player's stats through playerStatsSO by fixed amounts set
 * in the inspector. Other buttons level up the player, quit, or finish the tutorial or the current
 * quest. It also fills a panel with one button for each stored item, and clicking one adds that
 * item to the player's inventory by id.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServicePanel : MonoBehaviour
{
    public PlayerStatsSO playerStatsSO;
    public ItemsStorage storage;
    public SpriteAtlasContainer sprites;
    public GameObject itemButtonPrefab;

    public Transform container;
    public Transform itemsPannel;

    public string assasinName = "ServicePanel";

    public int addGold = 1000;
    public int addTech = 100;
    public int addKeys = 100;
    public int hpDifference = 10;

    public int satietyDifference = 10;
    public int thirstDifference = 10;

    public int attackDifference = 100;
    public int armorDifference = 100;

    public void AddCoions()
    {
        // Adds all three currencies at once, each by its own amount.
        playerStatsSO.ChangeGoldCoin(addGold);
        playerStatsSO.ChangeTechCoin(addTech);
        playerStatsSO.ChangeKeyCoin(addKeys);
    }

    public void ExitFromGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// True adds hpDifference and false subtracts it (CahngeHP takes a positive amount as damage);
    /// assasinName is passed as the cause of the change.
    /// </summary>
    public void ChangeHPButton(bool _negate)
    {
        if (_negate)
            playerStatsSO.CahngeHP(-1 * hpDifference, assasinName);
        else
            playerStatsSO.CahngeHP(hpDifference, assasinName);
    }

    public void AddLevel()
    {
        playerStatsSO.ChangeLevel();
    }

    /// <summary>
    /// Here true passes a negative amount to the stat and false a positive one, so true lowers it,
    /// unlike the HP button.
    /// </summary>
    public void ChangeSatietyButton(bool _negate)
    {
        if (_negate)
            playerStatsSO.ChangeSatiety(-1 * satietyDifference);
        else
            playerStatsSO.ChangeSatiety(satietyDifference);
    }

    /// <summary>
    /// Uses the same sign rule as the satiety button: true lowers the value.
    /// </summary>
    public void ChangeThirstButton(bool _negate)
    {
        if (_negate)
            playerStatsSO.ChangeThirst(-1 * thirstDifference);
        else
            playerStatsSO.ChangeThirst(thirstDifference);
    }

    public void ChangeAttackPower()
    {
        playerStatsSO.ChangeAttack(attackDifference);
    }

    public void ChangeArmor()
    {
        playerStatsSO.ChangeArmor(armorDifference);
    }

    public void SetGoodMode()
    {
        playerStatsSO.SetGoodMode();
    }

    public void CompleteTutorial()
    {
        // Does nothing when the scene has no TutorialController.
        TutorialController tutor = FindObjectOfType<TutorialController>();
        if (tutor != null)
            tutor.CompleteTutor();
    }

    public void SetItemsPannel()
    {
        ClearItemsPannel();

        // itemId is copied per pass so each button's listener keeps its own item id.
        for (int i = 0; i < storage.Items.Count; i++)
        {
            GameObject item = Instantiate(itemButtonPrefab, container);
            int itemId = storage.Items[i].Id;
            item.GetComponent<Button>().onClick.AddListener(() => AddItemById(itemId));
            // Takes the second Image found in the button's hierarchy, so the prefab needs at least
            // two Image components.
            item.GetComponentsInChildren<Image>()[1].sprite = sprites.GetItemSpriteById(storage.Items[i].Id);
            item.GetComponentInChildren<Text>().text = storage.Items[i].Name;
        }
    }

    public void ClearItemsPannel()
    {
        // Destroy takes effect at the end of the frame, so childCount stays fixed during the loop
        // and every child is reached.
        for (int i = 0; i < container.childCount; i++)
        {
            Destroy(container.GetChild(i).gameObject);
        }
    }

    public void SetActiveItemsPannel()
    {
        // Toggles the panel and rebuilds the buttons only when it opens.
        bool open = !itemsPannel.gameObject.active;
        itemsPannel.gameObject.SetActive(open);
        if (open)
        {
            SetItemsPannel();
        }
    }

    public void AddItemById(int id)
    {
        playerStatsSO.playerManager.playerInventory.AddItemToInventoryByID(id);
    }

    public void CompleteQuest()
    {
        // Reaches the quest through a PlotSequenceController on the player manager's object.
        playerStatsSO.playerManager.GetComponent<PlotSequenceController>().currentQuest.CompleteQuest();
    }
}
