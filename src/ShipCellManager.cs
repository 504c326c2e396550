/*
 * Builds the scene object for one ship cell. SetParameters stores the floor and cell index and
 * starts a coroutine that waits until the ship, repair and chest storages report isUpdated. It
 * then fetches the cell and picks a mode from its type: empty cells destroy the object, built
 * items get a working prefab, and ghost cells get a disabled prefab with the ghost material plus a
 * repair entry. The same mode choice runs again whenever the ship storage raises ReloadCell for
 * this exact cell.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShipCellManager : MonoBehaviour
{
    public PlayerShipStuffStorage playerShipStuffSO;
    public RepairStorage repairStorageSO;
    public TechnologiesTree technologiesTreeSO;
    public PlayerChestsStorage chestsStorageSO;
    public Material ghostMaterial;


    public int currentCellFloor;
    public int currentCellIndex;
    public int currentTechLevel;


    public ShipCell shipCell;
    public RepairItem repairItem;


    private GameObject item;
    private Material deffaultMaterial;

    private string prefabDir = "BuildingsPrefabs/";

    /// <summary>
    /// Layer indices that SetLayer applies to the built object for workbenches, repair ghosts and
    /// chests.
    /// </summary>
    private const int workbenchLayer = 22;
    private const int repairLayer = 23;
    private const int shipChestLayer = 25;

    private bool isStart;

    private void OnEnable()
    {
        playerShipStuffSO.ReloadCell += PlayerShipStuffSO_ReloadCell;
    }

    private void OnDisable()
    {
        playerShipStuffSO.ReloadCell -= PlayerShipStuffSO_ReloadCell;
    }

    public void SetParameters(int cellIndex, int floorIndex)
    {
        currentCellFloor = floorIndex;
        currentCellIndex = cellIndex;

        if (currentCellFloor == 2 && currentCellIndex == 0)
        {
            Debug.Log("set");
        }

        isStart = true;
        StartCoroutine(InitItem());
    }

    private void PlayerShipStuffSO_ReloadCell(object sender, System.EventArgs e)
    {
        ShipStuffEvent shipStuffEvent = e as ShipStuffEvent;

        // ShipCell defines no == operator, so this compares references and only the manager
        // holding that very cell object rebuilds.
        if (playerShipStuffSO.decks.shipFloors[shipStuffEvent.floor].floorCells[shipStuffEvent.index] == shipCell)
            SelectMode();
    }

    IEnumerator InitItem()
    {
        // Polls once per frame, so the cell is read only after all three storages are ready.
        while (!playerShipStuffSO.isUpdated || !repairStorageSO.isUpdated || !chestsStorageSO.isUpdated)
            yield return null;

        shipCell = playerShipStuffSO.GetCell(currentCellFloor, currentCellIndex);

        SelectMode();
    }


    private void SelectMode()
    {
        // The level is read from the deck data on every call, so a reload picks up a changed
        // level.
        currentTechLevel = playerShipStuffSO.decks.shipFloors[currentCellFloor].floorCells[currentCellIndex].techLevel;

        switch (shipCell.cellType)
        {
            case ShipCellType.Empty:
                Empty();
                break;
            case ShipCellType.Item:
                BuildItem();
                break;
            case ShipCellType.Ghost:
                BuildGhost();
                break;
            // Trash and Disable cells leave the current object as it is.
            case ShipCellType.Trash:
                break;
            case ShipCellType.Disable:
                break;
        }
    }


    private void RemoveFromRepairStorage()
    {
        repairItem = repairStorageSO.GetRepairItem(currentCellFloor, currentCellIndex);
        // GetRepairItem can return null when the cell has no entry, so removal runs only when an
        // entry is found.
        if (repairItem != null)
            repairStorageSO.RemoveFromStorage(repairItem);
    }

    private void Empty()
    {

        if (item != null)
            Destroy(item);

        // Clears any repair entry stored for this floor and cell.
        RemoveFromRepairStorage();
        isStart = false;
    }

    private void BuildItem()
    {

        // A built cell drops its repair entry before its prefab is swapped in.
        RemoveFromRepairStorage();

        ReplacePrefab();

        switch (shipCell.technologyType)
        {
            case TechnologyType.Chest:
                ShipChestManager shipChest = item.GetComponent<ShipChestManager>();
                shipChest.enabled = true;

                shipChest.floorIndex = currentCellFloor;
                shipChest.cellIndex = currentCellIndex;

                // The indices must be set before InitChest, which looks the chest up by them.
                shipChest.InitChest();

                item.SetLayer(shipChestLayer);

                break;
            default:
                Workbench workbench = item.GetComponent<Workbench>();

                // Objects without a Workbench component are placed but keep their prefab layer.
                if (workbench != null)
                {
                    workbench.enabled = true;

                    workbench.floorIndex = currentCellFloor;
                    workbench.cellIndex = currentCellIndex;
                    workbench.techLevel = currentTechLevel;
                    workbench.GetItemInCraft();

                    item.SetLayer(workbenchLayer);
                }

                break;
        }


        isStart = false;

        // Reapplies the material captured when the prefab was instantiated.
        item.GetComponent<Renderer>().material = deffaultMaterial;
    }

    private void BuildGhost()
    {
        // A ghost keeps a repair entry. It uses the stored one if present; otherwise it takes one
        // from the ship storage and adds it, so later lookups find it.
        repairItem = repairStorageSO.GetRepairItem(currentCellFloor, currentCellIndex);
        if (repairItem == null)
        {
            repairItem = playerShipStuffSO.GetRepairItem(currentCellFloor, currentCellIndex);
            repairStorageSO.AddToStorage(repairItem);
        }

        ReplacePrefab();

        isStart = false;

        switch (shipCell.technologyType)
        {
            case TechnologyType.Chest:
                ShipChestManager shipChest = item.GetComponent<ShipChestManager>();
                shipChest.enabled = false;

                item.GetComponent<Renderer>().material = ghostMaterial;

                break;
            // Trash keeps its prefab material and components but still moves to the repair layer
            // below.
            case TechnologyType.Trash:
                break;
            default:
                Workbench workbench = item.GetComponent<Workbench>();
                workbench.enabled = false;

                item.GetComponent<Renderer>().material = ghostMaterial;

                break;
        }

        item.SetLayer(repairLayer);
    }

    private void ReplacePrefab()
    {
        // Picks the technology matching both the cell's type and level. If none matches, or the
        // prefab is missing from Resources, the current object stays.
        Technology technology = technologiesTreeSO.technologies.FirstOrDefault(someTech => someTech.technologyType == shipCell.technologyType && someTech.level == shipCell.techLevel);

        if (technology != null)
        {
            GameObject newItem = Resources.Load<GameObject>(prefabDir + technology.name);
            if (newItem != null)
            {
                if (item != null)
                    Destroy(item.gameObject);

                // Spawns as a child of this cell, offset by the prefab's own stored position.
                item = Instantiate(newItem, transform.position + newItem.transform.position, transform.rotation, transform);
                // Each step of dir adds 90 degrees of yaw, so a dir whose integer value is 2 turns
                // the object a further 180 degrees.
                item.transform.Rotate(0, transform.rotation.y + 90 * (int)shipCell.dir, 0);

                deffaultMaterial = item.GetComponent<Renderer>().material;
            }
            else
            {
                Debug.Log("Cannot Find: " + prefabDir + technology);
            }
        }
    }
}
