/*
 * Serializable ship layout data. Each ShipCell records its index, state, technology, level and
 * facing, and each ShipFloor groups a floor's cells with its deck width and a recovered flag.
 * ShipCellManager reads cells to decide what to build, and ShipTextureManager reads floorRecover
 * to retexture a floor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ShipCell
{
    public int cellIndex;
    public ShipCellType cellType;
    public TechnologyType technologyType;
    public int techLevel;
    public Direction dir;


    /// <summary>
    /// The default cell is Empty, with no technology, at level 0.
    /// </summary>
    public ShipCell()
    {
        cellIndex = 0;
        cellType = ShipCellType.Empty;
        technologyType = TechnologyType.None;
        techLevel = 0;
        dir = Direction.Norht;
    }

    public ShipCell(int _cellIndex, ShipCellType _shipCellType, TechnologyType _technologyType)
    {
        cellIndex = _cellIndex;
        cellType = _shipCellType;
        technologyType = _technologyType;
        techLevel = 0;
    }

}

[Serializable]
public class ShipFloor
{
    public int floorIndex;
    public int deckWidth;
    public List<ShipCell> floorCells = new List<ShipCell>();
    public bool floorRecover = false;

    public ShipFloor(int _floorIndex, int _deckWidth, List<ShipCell> _cells)
    {
        floorIndex = _floorIndex;
        deckWidth = _deckWidth;
        // Replaces the initializer's list with the one passed in, so the floor shares the caller's
        // list.
        floorCells = _cells;
    }
}
