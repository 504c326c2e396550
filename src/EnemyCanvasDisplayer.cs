using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The highlight under the player's current enemy: a circle whose fill shows the enemy's health, and
/// the health as text. EnemyDetector moves it onto the target and calls UpdateCircle every frame;
/// MobHealth.DiplayStats hands it the numbers.
/// </summary>
public class EnemyCanvasDisplayer : MonoBehaviour
{
    public Image healthCircle;
    public Text healthText;

    private int currentHP;
    private int maximumHP;

    public void DisplayHealth(int _currentHP, int _maximumHP)
    {
        currentHP = _currentHP;
        maximumHP = _maximumHP;
        if (healthText != null)
        {
            healthText.text = currentHP + "/" + maximumHP;
        }
        UpdateCircle();
    }

    public void UpdateCircle()
    {
        if (healthCircle != null && maximumHP > 0)
        {
            healthCircle.fillAmount = (float)currentHP / maximumHP;
        }
    }
}
