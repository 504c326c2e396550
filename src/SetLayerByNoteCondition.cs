/*
 * Moves this object to the chosen layer while the player diary contains the configured note ID,
 * and back to its starting layer otherwise. The check runs once a Player-tagged object exists and
 * again on every unread-count broadcast.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[RequireComponent(typeof(GameEventListener))]
public class SetLayerByNoteCondition : MonoBehaviour
{
    [Tooltip("Set layer if this note is opened")]
    public int openNoteID;
    public PlayerDiary playerDiary;
    public LayerMask layer = new LayerMask();
    private LayerMask defaultLayer = new LayerMask();

    void Start()
    {
        // The starting layer index is stored as a one-bit mask, so both cases go through
        // GetLayerNumber.
        defaultLayer = 1 << gameObject.layer;
        PlayerDiary.OnDiaryItemChange += OnNotesCountChange;
        StartCoroutine(WaitForPlayer());
    }


    IEnumerator WaitForPlayer()
    {
        GameObject go = GameObject.FindGameObjectWithTag("Player");
        while (go == null)
        {
            yield return null;
            go = GameObject.FindGameObjectWithTag("Player");
        }

        SetLayerByCondition();
    }

    public void OnNotesCountChange(int unreadCount)
    {
        SetLayerByCondition();
    }

    private void SetLayerByCondition()
    {
        if (playerDiary.playerDiary.diaryNotes.Any(n => n.noteID == openNoteID))
            gameObject.layer = GetLayerNumber(layer);
        else
            gameObject.layer = GetLayerNumber(defaultLayer);
    }

    public int GetLayerNumber(LayerMask myLayer)
    {
        int layerNumber = 0;
        int layer = myLayer.value;
        // Returns the index of the highest set bit. A mask of 256 shifts down eight times to 1,
        // giving layer 8; a zero mask gives 0.
        while (layer > 1)
        {
            layer = layer >> 1;
            layerNumber++;
        }
        return layerNumber;
    }

    public void OnDestroy()
    {
        // Unsubscribing from the static event stops a destroyed object from being called.
        PlayerDiary.OnDiaryItemChange -= OnNotesCountChange;
    }

}
