/*
 * Serializable record that groups three drop lists under one key.
 */
using System;

[Serializable]
public class AllDrop
{
    public string key;
    public DropList basicItems;
    public DropList questsItems;
    public DropList bonusItems;
}
