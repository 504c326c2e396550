using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Keeps one child SelectedButton highlighted and copies its label into textMeshPro.
/// </summary>
public class SelectedButtonController : MonoBehaviour
{
    public Color defaultColor;
    public Color selectedColor;
    
    public SelectedButton currentButton;

    public TextMeshProUGUI textMeshPro;

    /// <summary>
    /// Unity lifecycle function that executes when the object is loaded.
    /// </summary>
    private void Awake()
    {
        // Get all SelectedButton scripts from child GameObjects.
        SelectedButton[] buttons = transform.GetComponentsInChildren<SelectedButton>();

        // Subscribe to each button's clickEvent.
        foreach (SelectedButton button in buttons)
        {
            // Only buttons present as children at Awake are wired; ones added later never notify
            // this controller.
            button.clickEvenet += SelectButton;
        }
    }

    private void OnEnable()
    {
        // currentButton must be set in the Inspector, or this throws on enable.
        textMeshPro.text = currentButton.textMesh.text;
    }

    public void SelectByIndex(int index)
    {
        // Index counts direct children, and each child must have a SelectedButton. Out-of-range
        // values are ignored.
        if (index < 0 || (transform.childCount - 1) < index)
            return;
        // Goes through OnClick, so selecting the already-selected button does nothing.
        transform.GetChild(index).GetComponent<SelectedButton>().OnClick();
    }

    /// <summary>
    /// Method that has the controller to deselect any currently-selected
    /// buttons, and then select the button identified by the reference.
    /// Subscribed to each button's clickEvent.
    /// </summary>
    /// <param name="sender"> Button that was clicked. </param>
    /// <param name="args"> Event arguments, currently unused. </param>
    public void SelectButton(object sender, System.EventArgs args)
    {
        // Cast the sender to a SelectedButton.
        SelectedButton selectedButton = sender as SelectedButton;

        // If a button is currently selected, deselect it.
        if (currentButton != null)
        {
            currentButton.Deselect();
            // The previous button is reset before the new one is styled. When both are the same
            // button, it still ends up selected.
            currentButton.icon.color = defaultColor;
        }

        // Select the button that was clicked and make it the current one.
        textMeshPro.text = selectedButton.textMesh.text;
        selectedButton.Select();
        selectedButton.icon.color = selectedColor;
        currentButton = selectedButton;
    }
}
