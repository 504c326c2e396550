/*
 * Switches the UI between a collapsed state, where only the show button is visible, and an
 * expanded one with the stats, action and level panels. On death it puts the killer from the
 * player stats asset into the die text and opens the die panel; rebirth is handed to GameManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITestMenu : MonoBehaviour
{
    public GameObject statsPanel;
    public GameObject actionPanel;
    public GameObject showButton;
    public GameObject diePanel;
    public Text dieText;

    public GameObject levelPanel;
    public GameObject gameManager;
    public PlayerStatsSO playerStatsSO;
    public string dieTextPrefix = "Your killer is - ";
    public void HideMenu()
    {
        statsPanel.SetActive(false);
        actionPanel.SetActive(false);
        showButton.SetActive(true);
        levelPanel.SetActive(false);
    }


    public void ShowMenu()
    {
        statsPanel.SetActive(true);
        actionPanel.SetActive(true);
        showButton.SetActive(false);
        levelPanel.SetActive(true);
    }

    public void ShowDiePanel()
    {
        dieText.text = dieTextPrefix + playerStatsSO.playerManager.killer;
        diePanel.SetActive(true);
    }

    public void RebornButton()
    {
        // If gameManager has no GameManager component, GetComponent returns null and this call
        // throws.
        gameManager.GetComponent<GameManager>().PlayerRebornInHomeLocation();
    }
}
