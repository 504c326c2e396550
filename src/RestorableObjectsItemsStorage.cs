using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The items each restorable object asks for, one entry per object; an entry's name is the
/// object's SaveKey.
/// </summary>
[CreateAssetMenu]
public class RestorableObjectsItemsStorage : ScriptableObject
{
    public List<RestorableObjectItems> restObjects = new List<RestorableObjectItems>();
}
