using System;
using System.Collections.Generic;

/// <summary>
/// One entry of the technology tree. Its id is its index in TechnologiesTree.
/// </summary>
[Serializable]
public class Technology
{
    public int id;
    public string name;
    public int level;
    public TechnologyType technologyType;
    public int coinCost;
    public List<int> oppenedItems = new List<int>();
    public int playerLevel;
}
