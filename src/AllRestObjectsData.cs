using System;
using System.Collections.Generic;

/// <summary>
/// The saved data of every restorable object.
/// </summary>
[Serializable]
public class AllRestObjectsData
{
    public List<RestorableObjectData> allData;
}
