using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All technologies of the game. A technology's id is its index in the list, so the list is kept
/// in id order.
/// </summary>
[CreateAssetMenu(menuName = "Technogies/Create TechnologiesTree", fileName = "TechnologiesTree")]
public class TechnologiesTree : ScriptableObject
{
    public List<Technology> technologies = new List<Technology>();
}
