/*
 * Swaps in the recovered texture on the ship pieces of each floor marked as recovered. It runs
 * once the ship storage reports isUpdated and again on every ReloadMaterial event. Each ShipPiece
 * pairs a renderer with per-material flags that say which of its material slots take the new
 * texture. The lists for floors 0, 1 and 2 are each checked against the matching deck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class ShipPiece
{
    public Renderer renderer;
    /// <summary>
    /// Indexed like the renderer's materials array, so it needs at least one flag per material.
    /// </summary>
    public List<bool> needToChange;
}

public class ShipTextureManager : MonoBehaviour
{
    public Material recoverItemMaterial;
    public Texture recoveredTexture;
    public PlayerShipStuffStorage stuffStorageSO;

    public List<ShipPiece> shipPieces_0;
    public List<ShipPiece> shipPieces_1;
    public List<ShipPiece> shipPieces_2;
    public List<ShipPiece> shipPieces_3;

    private void OnEnable()
    {
        stuffStorageSO.ReloadMaterial += StuffStorageSO_ReloadMaterial;
    }

    private void OnDisable()
    {
        stuffStorageSO.ReloadMaterial -= StuffStorageSO_ReloadMaterial;
    }

    private void StuffStorageSO_ReloadMaterial(object sender, EventArgs e)
    {
        SetRightMaterials();
    }

    private void Start()
    {
        StartCoroutine(InitItem());
    }

    IEnumerator InitItem()
    {
        while (!stuffStorageSO.isUpdated) yield return new WaitForSeconds(0.5f);

        SetRightMaterials();
    }

    private void SetRightMaterials()
    {
        // Only floors whose floorRecover is true are touched; nothing here restores the old
        // texture when the flag is false.
        if (stuffStorageSO.decks.shipFloors[0] != null && stuffStorageSO.decks.shipFloors[0].floorRecover)
        {
            for (int i = 0; i < shipPieces_0.Count; i++)
            {
                // Renderer.materials gives this renderer its own material instances, so the
                // texture change stays on this renderer.
                Material[] mats = shipPieces_0[i].renderer.materials;

                for (int y = 0; y < mats.Length; y++)
                {
                    if (shipPieces_0[i].needToChange[y])
                        mats[y].mainTexture = recoveredTexture;
                }
            }
        }


        if (stuffStorageSO.decks.shipFloors[1] != null && stuffStorageSO.decks.shipFloors[1].floorRecover)
        {
            for (int i = 0; i < shipPieces_1.Count; i++)
            {
                Material[] mats = shipPieces_1[i].renderer.materials;

                for (int y = 0; y < mats.Length; y++)
                {
                    if (shipPieces_1[i].needToChange[y])
                        mats[y].mainTexture = recoveredTexture;
                }
            }
        }

        if (stuffStorageSO.decks.shipFloors[2] != null && stuffStorageSO.decks.shipFloors[2].floorRecover)
        {

            for (int i = 0; i < shipPieces_2.Count; i++)
            {
                Material[] mats = shipPieces_2[i].renderer.materials;

                for (int y = 0; y < mats.Length; y++)
                {
                    if (shipPieces_2[i].needToChange[y])
                        mats[y].mainTexture = recoveredTexture;
                }
            }
        }
    }
}
