using System;
using System.Collections.Generic;

/// <summary>
/// The player's reward chests as sent to the server.
/// </summary>
[Serializable]
public class AllChestData
{
    public string googleID;
    public List<ChestData> allChestDatas = new List<ChestData>();
}
