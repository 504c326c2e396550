/*
 * Switches a chest's top button between an opened look, showing only the box icon, and a closed
 * look, showing the coin and the price.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlayerChestTopButtonsDisplayer : MonoBehaviour
{
    public static Color DisableColour = new Color(1f, 1f, 1f, 1f);

    public Image boxImage;
    public Image lockImage;
    public Image coinImage;
    public Text priceText;

    public void DisplayOpened()
    {
        boxImage.gameObject.SetActive(true);
        lockImage.gameObject.SetActive(false);
        coinImage.gameObject.SetActive(false);
        priceText.gameObject.SetActive(false);
    }

    /// <summary>
    /// The lock image stays hidden in both states; the price appears in its plain integer ToString
    /// form.
    /// </summary>
    public void DisplayClosed(Int32 price)
    {
        boxImage.gameObject.SetActive(false);
        lockImage.gameObject.SetActive(false);
        coinImage.gameObject.SetActive(true);
        priceText.gameObject.SetActive(true);

        priceText.text = price.ToString();
    }
}
