/*
 * Shows the building button only in the player's ship scene. In other scenes it shows the auto
 * button only from player level 2 upward, and it rechecks this each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainUIButtonsController : MonoBehaviour
{
	public Transform buildingButton;
	public Transform autoButton;
	public ScenesManager scenesManager;
	public PlayerStatsSO playerStatsSO;
	public void OnEnable()
	{
		SetCorrectButton();
	}
	public void SetCorrectButton()
	{
		if (SceneManager.GetActiveScene().name == scenesManager.playerShipScene)
		{
			buildingButton.gameObject.SetActive(true);
			autoButton.gameObject.SetActive(false);
		}
		else
		{
			buildingButton.gameObject.SetActive(false);
			if (playerStatsSO.playerManager.currentPlayerStats.playerCurrentLevel >= 2)
			{
				autoButton.gameObject.SetActive(true);
			}
			else
			{
				autoButton.gameObject.SetActive(false);
			}
		}
	}
}
