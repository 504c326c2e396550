using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using UnityEngine.EventSystems;

/// <summary>
/// Component that lets you select a button programmatically (e.g. via
/// keyboard).
/// </summary>
public class SelectedButton : MonoBehaviour, IPointerClickHandler
{
    public Image icon;
    public TextMeshProUGUI textMesh;
    public GameObject highlight;
    public SelectedButtonController controller;

    //    Event that is triggered when the button is clicked.
    public event EventHandler clickEvenet;

    private bool isSelected;

    private void OnEnable()
    {
        // Resets on every enable; the panel that opens selects its tab again through the
        // controller.
        isSelected = false;
    }

    public void OnClick()
    {
        // Clicks on the button that is already selected raise no event, so the controller does not
        // redo a selection.
        if (isSelected)
            return;

        if (clickEvenet != null)
            clickEvenet(this, new EventArgs());
    }

    /// <summary>
    /// Program flow control.
    /// Executed when the button is clicked on with a mouse or pointer.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick();
    }

    /// <summary>
    /// Method that changes the visible state of the button.
    /// Does not (!) trigger the clickEvent.
    /// </summary>
    public void Select()
    {
        if (highlight != null)
            highlight.SetActive(true);
        isSelected = true;
    }

    /// <summary>
    /// Method that reverts the changes performed when this button was
    /// "selected."
    /// </summary>
    public void Deselect()
    {
        if (highlight != null)
            highlight.SetActive(false);
        isSelected = false;
    }
}
