using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The build grid of one deck. Registers itself in the ship storage's Meshes, sets up the deck's
/// cell managers, draws the grid once the decks are loaded, and selects the cell whose tile is
/// tapped, which build mode hears through NewManagerSet.
/// </summary>
public class MeshInteraction : MonoBehaviour, IPointerClickHandler
{
    public PlayerShipStuffStorage shipStuff;
    public GridGenerator gridGenerator;
    // The deck's cell managers in the order of the floor's cell list.
    public List<ShipCellManager> cells;
    // Set once the decks have loaded; a save clears shipStuff.isUpdated afterwards.
    private bool loaded;

    /// <summary>
    /// A deck can be built on once any of its cells is no longer disabled.
    /// </summary>
    public bool Unlocked
    {
        get
        {
            if (!loaded || gridGenerator.floorIndex >= shipStuff.decks.shipFloors.Count)
            {
                return false;
            }
            return shipStuff.decks.shipFloors[gridGenerator.floorIndex].floorCells.Exists(c => c.cellType != ShipCellType.Disable);
        }
    }

    /// <summary>
    /// Each call gives the next facing clockwise, West turning back to North.
    /// </summary>
    public static Direction GetNextDirection(Direction direction)
    {
        return (Direction)(((int)direction + 1) % 4);
    }

    private void Awake()
    {
        // Meshes hands out a fresh list while none is set, so the list is set back.
        List<MeshInteraction> meshes = shipStuff.Meshes;
        if (!meshes.Contains(this))
        {
            meshes.Add(this);
        }
        shipStuff.Meshes = meshes;
    }

    private void Start()
    {
        for (int i = 0; i < cells.Count; i++)
        {
            cells[i].SetParameters(i, gridGenerator.floorIndex);
        }
        StartCoroutine(DrawWhenLoaded());
    }

    private void OnDestroy()
    {
        List<MeshInteraction> meshes = shipStuff.Meshes;
        meshes.Remove(this);
        shipStuff.Meshes = meshes;
    }

    IEnumerator DrawWhenLoaded()
    {
        while (!shipStuff.isUpdated)
            yield return null;

        loaded = true;
        gridGenerator.DrawGrid();
    }

    /// <summary>
    /// The tap lands on a tile of the grid and bubbles up to here.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        int index = gridGenerator.tiles.IndexOf(eventData.pointerCurrentRaycast.gameObject);
        if (index >= 0 && index < cells.Count)
        {
            SelectCell(cells[index]);
        }
    }

    private void SelectCell(ShipCellManager cell)
    {
        shipStuff.SetCurrentCellManager(cell);
        shipStuff.InvokeNewManagerSet(this, new System.EventArgs());
    }
}
