using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out one deck's grid: a tile per cell, row by row from the floor's cell list, with the
/// disabled cells left out and each tile showing whether its cell is free.
/// </summary>
public class GridGenerator : MonoBehaviour
{
    public PlayerShipStuffStorage shipStuff;
    public int floorIndex;
    public float cellSize = 1f;
    // A tile with a collider, so a tap reaches the deck's MeshInteraction; a plain one is made
    // when none is set.
    public GameObject cellPrefab;
    public Material freeMaterial;
    public Material busyMaterial;

    [HideInInspector]
    public List<GameObject> tiles = new List<GameObject>();

    /// <summary>
    /// Cell list index to grid column (X) and row (Y). Example: index 9 with width 4 is X 1, Y 2.
    /// </summary>
    public static Indexes GetIndexes(int listIndex, int width)
    {
        return new Indexes(listIndex % width, listIndex / width);
    }

    /// <summary>
    /// Places the tiles centred on this object, hides those of disabled cells and colours the
    /// rest by whether something stands on them. Called again after every cell change.
    /// </summary>
    public void DrawGrid()
    {
        int width;
        int lenght;
        shipStuff.GetSize(floorIndex, out width, out lenght);
        List<Indexes> skippedCells = shipStuff.GetSkippedCells(floorIndex);
        List<ShipCell> cells = shipStuff.decks.shipFloors[floorIndex].floorCells;

        for (int i = 0; i < cells.Count; i++)
        {
            if (i >= tiles.Count)
            {
                tiles.Add(MakeTile(i));
            }
            Indexes indexes = GetIndexes(i, width);
            GameObject tile = tiles[i];
            tile.transform.localPosition = new Vector3((indexes.X - (width - 1) / 2f) * cellSize, 0, ((lenght - 1) / 2f - indexes.Y) * cellSize);
            tile.SetActive(!skippedCells.Contains(indexes));

            Renderer tileRenderer = tile.GetComponent<Renderer>();
            if (tileRenderer != null)
            {
                tileRenderer.sharedMaterial = cells[i].cellType == ShipCellType.Empty ? freeMaterial : busyMaterial;
            }
        }
        // Tiles beyond the floor's cells, left from a larger layout, are hidden.
        for (int i = cells.Count; i < tiles.Count; i++)
        {
            tiles[i].SetActive(false);
        }
    }

    private GameObject MakeTile(int index)
    {
        GameObject tile;
        if (cellPrefab != null)
        {
            tile = Instantiate(cellPrefab, transform);
        }
        else
        {
            tile = new GameObject();
            tile.transform.SetParent(transform, false);
            BoxCollider tileCollider = tile.AddComponent<BoxCollider>();
            tileCollider.size = new Vector3(cellSize, 0.1f, cellSize);
        }
        tile.name = "Cell " + index;
        return tile;
    }
}
