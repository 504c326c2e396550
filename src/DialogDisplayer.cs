/*
 * Shows a dialog one phrase at a time. The player's portrait and speech bubble sit on one side and
 * a single shared portrait for every other speaker sits on the other. PlayDialog is reached
 * through the plot controller's showDialog event and shows the first phrase. After that,
 * OnContinueButtonPress steps through the rest. ShowPhrase picks the side, and the Show/Hide pairs
 * slide the portraits in and out with DOTween. The state that carries between calls is the current
 * dialog and the phrase index. At the end, both sides are reset at once and the component turns
 * itself off.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DialogDisplayer : MonoBehaviour
{
    public PlotQuestsSO plot;
    public LocalizationDictionary localization;

    public Sprite manSprite;
    public Sprite womanSprite;
    public Sprite parrotSprite;
    public Sprite jackSprite;
    public Sprite journalSprite;

    public Image playerImage; 
    public Text  playerText;
    public Image otherSpeakerImage;
    public Text  otherSpeakerText;
    public Transform playerBubble;
    public Transform otherspeakerBubble;

    public float ShowTime = 1; 
    public float HideTime = 1; 

    Dialog currentDialog;
    int phraseIndex;

    private void Awake()
    {
        // Subscribing before deactivating means dialogs still arrive while the displayer is
        // hidden, because PlayDialog switches it back on.
        plot.plotController.showDialog += PlayDialog;
        gameObject.SetActive(false);
    }
    
    public void PlayDialog(Dialog dialog)
    {
        // A dialog must hold at least one phrase, since phrase 0 is read without a check.
        if (dialog == null)
            return;
        gameObject.SetActive(true);
        currentDialog = dialog;
        // Restarting at 0 lets OnContinueButtonPress count forward from the phrase shown here.
        phraseIndex = 0;
        ShowPhrase(currentDialog.phrases[0]);
    }

    public void ShowPhrase(Phrase phrase)
    {
        // Any speaker besides Player, Parrot, Journal and Jack falls to default and leaves both
        // portraits and texts as they were. A key the localization lacks shows "not localized".
        switch (phrase.speaker)
        {
            case Speaker.Player :
                ShowPlayer();
                HideOtherSpeaker();
                playerText.text = localization.GetLocalizedValueDescription(phrase.phrase,"not localized");
                break;
            case Speaker.Parrot :
                HidePlayer();
                ShowOhterSpeaker();
                otherSpeakerImage.sprite = parrotSprite;
                otherSpeakerText.text = localization.GetLocalizedValueDescription(phrase.phrase,"not localized");
                break;
            case Speaker.Journal :
                HidePlayer();
                ShowOhterSpeaker();
                otherSpeakerImage.sprite = journalSprite;
                otherSpeakerText.text = localization.GetLocalizedValueDescription(phrase.phrase,"not localized");
                break;
            case Speaker.Jack :
                HidePlayer();
                ShowOhterSpeaker();
                otherSpeakerImage.sprite = jackSprite;
                otherSpeakerText.text = localization.GetLocalizedValueDescription(phrase.phrase,"not localized");
                break;
            default:
                break;
        }
    }

    public void ShowPlayer()
    {
        // If the portrait is already shown, the slide-in is skipped so consecutive player lines
        // don't restart the tween. A portrait still sliding out has its bubble off already; its
        // hide tween is killed so its completion can't turn the portrait off again.
        if (playerBubble.gameObject.activeSelf)
            return;
        playerBubble.gameObject.SetActive(true);
        playerImage.gameObject.SetActive(true);
        RectTransform rect = playerImage.transform as RectTransform;
        rect.DOKill();
        Debug.Log("Player pos showing at " + -(rect.rect.width + 127));
        // The player portrait rests at x = width and slides in to 127 - width, so a 300-wide
        // portrait moves from 300 to -173 over ShowTime seconds.
        rect.DOAnchorPosX(-rect.rect.width + 127, ShowTime);
    }

    public void HidePlayer()
    {
        // The image is tested, not the bubble, because the image stays active until the slide-out
        // finishes while the bubble goes off at once.
        if (!playerImage.gameObject.active)
            return;
        playerBubble.gameObject.SetActive(false);
        RectTransform rect = playerImage.transform as RectTransform;
        Debug.Log("Player pos hiding at " + -(rect.rect.width));
        // The portrait is turned off only when the slide completes, which is what the image check
        // in this method and the DOKill in ShowPlayer rely on.
        rect.DOAnchorPosX(rect.rect.width, HideTime).OnComplete(()=> { rect.gameObject.SetActive(false); });       
    }
    
    public void ShowOhterSpeaker()
    {
        if (otherspeakerBubble.gameObject.activeSelf)
            return;

        otherspeakerBubble.gameObject.SetActive(true);
        otherSpeakerImage.gameObject.SetActive(true);
        RectTransform rect = otherSpeakerImage.transform as RectTransform;
        rect.DOKill();
        // The other portrait rests at x = -width and slides to -width / 2, so a 300-wide portrait
        // moves from -300 to -150.
        rect.DOAnchorPosX(-rect.rect.width / 2, ShowTime);
    }

    public void HideOtherSpeaker()
    {
        if (!otherSpeakerImage.gameObject.active)
            return;

        otherspeakerBubble.gameObject.SetActive(false);
        RectTransform rect = otherSpeakerImage.transform as RectTransform;
        rect.DOAnchorPosX(-rect.rect.width, HideTime) .OnComplete(() => { rect.gameObject.SetActive(false); });
    }

    /// <summary>
    /// Unlike HidePlayer, this snaps the portrait to its resting x and turns it off with no tween,
    /// so the next dialog slides in from the usual spot.
    /// </summary>
    public void HidePlayerImmediatly()
    {
        playerBubble.gameObject.SetActive(false);
        RectTransform rect = playerImage.transform as RectTransform;
        rect.anchoredPosition = new Vector2(rect.rect.width, rect.anchoredPosition.y);
        playerImage.gameObject.SetActive(false);
        
    }

    public void HideOtherSpeakerImmediatly()
    {
        otherspeakerBubble.gameObject.SetActive(false);
        RectTransform rect = otherSpeakerImage.transform as RectTransform;
        rect.anchoredPosition = new Vector2(-rect.rect.width, rect.anchoredPosition.y);
        otherSpeakerImage.gameObject.SetActive(false);
    }

    public void OnContinueButtonPress()
    {
        // Each press advances one phrase. Past the last one, both sides are reset instantly and
        // the displayer stays off until the next PlayDialog.
        phraseIndex++;
        if (phraseIndex < currentDialog.phrases.Count)
        {
            ShowPhrase(currentDialog.phrases[phraseIndex]);
        }
        else
        {
            HideOtherSpeakerImmediatly();
            HidePlayerImmediatly();
            gameObject.SetActive(false);
        }
    }
}
