/*
 * Links a chest object on the ship to the stored chest whose floor and cell indices match its own;
 * oneChest is null when none matches.
 */
using UnityEngine;

public class ShipChestManager : MonoBehaviour
{
    public PlayerChestsStorage chestsStorageSO;
    public OneChest oneChest;

    public int floorIndex;
    public int cellIndex;

    public void InitChest()
    {
       oneChest = chestsStorageSO.playerChests.Find(someChest => someChest.floorIndex == floorIndex && someChest.cellIndex == cellIndex);
    }
}
