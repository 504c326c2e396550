using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
[System.Serializable]
public class OneChest {
    /// <summary>
    /// Амплитуда массива ячеек
    /// </summary>
    public int floorIndex;
    /// <summary>
    /// Индекс, для открытия списка
    /// </summary>
    public int cellIndex;
    public int level = 1;
    /// <summary>
    /// Максимальное колличество ячеек
    /// </summary>
    public int maxCellsCount = 36;
    //Колличество ячеек без улучшения
    public int stockCellsCount = 8;
    //Колличество ячеек, которое добавит уровень
    public int addCellsCount = 8;
    /// <summary>
    /// Доступное колличество ячеек
    /// </summary>
    public int availableCellsCount;
    //Ячейки
    public List<InventorySlot> inventorySlots;
    public ItemsStorage storage;
    /// <summary>
    /// /Конструктор для созданных сундуков
    /// </summary>
    /// <param name="_floor">Остаток от деления на максимальный объект</param>
    /// <param name="_index">Текущий индекс ячейки сундуков</param>
    public OneChest(int _floor, int _index, AllSlotData _allSlot, ItemsStorage _storage, int _level) {
        floorIndex = _floor;
        cellIndex = _index;
        storage = _storage;
        level = _level;
        InitChest(_allSlot);
    }
    /// <summary>
    /// /Конструктор для созданных сундуков
    /// </summary>
    /// <param name="_floor">Остаток от деления на максимальный объект</param>
    /// <param name="_index">Текущий индекс ячейки сундуков</param>
    public OneChest(int _floor, int _index,  ItemsStorage _storage, int _level)
    {
        floorIndex = _floor;
        cellIndex = _index;
        storage = _storage;
        level = _level;
        CreateChest();
    }
    /// <summary>
    /// Улучшить сундук
    /// </summary>
    public void UpgradeChest(){
        // Level 1 opens 8 cells, level 3 opens 8 + 2*8 = 24; with 36 slots in all, level 5 and
        // above opens every slot.
        availableCellsCount = stockCellsCount + (level-1) * addCellsCount;
        for(int i = 0; i < maxCellsCount; i++) {
            inventorySlots[i].available = i < availableCellsCount ? true : false; 
        }
    }
    private void CreateChest(){
        inventorySlots = new List<InventorySlot>();
        availableCellsCount = stockCellsCount + (level-1) * addCellsCount;
        for (int i = 0; i < maxCellsCount; i++)
        {
            inventorySlots.Add(new InventorySlot());
            inventorySlots[i].Index = i;
            inventorySlots[i].SlotType = Inventory.AllSlotType;
            inventorySlots[i].available = i < availableCellsCount ? true : false;
        }
    }
    /// <summary>
    /// Slots are created first so saved entries overwrite them by position; slots beyond the saved
    /// data keep their defaults.
    /// </summary>
    private void InitChest(AllSlotData _allSlot) {
        CreateChest();
        if(_allSlot.slotsData.Length != 0) {
            for (int i = 0; i < _allSlot.slotsData.Length; i++)
            {
                inventorySlots[i] = JsonUtility.FromJson<InventorySlot>(_allSlot.slotsData[i].slotInfo);
                // The item is looked up by id, so a saved slot keeps its previous info when the id
                // is unknown.
                BaseItemInfo item = storage.Items.FirstOrDefault(someItem => someItem.Id == _allSlot.slotsData[i].itemID);
                if (item != null) { inventorySlots[i].ItemInfo = item; }
                inventorySlots[i].SlotType = Inventory.AllSlotType;
            }
        }
    }
}
