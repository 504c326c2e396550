/*
 * Keeps a list asset of scene transforms, each tagged with a layer number. Items built on layer 8
 * also cache their CollectableGameObject component when they are constructed.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

[CreateAssetMenu(menuName = "Additional/Create ResourcesList",fileName = "ResurcesList")]
public class ResourcesList : ScriptableObject
{
    public List<ResourceItem> resourceItems;

    public void AdddToList(Transform _object, int _layer)
    {
        resourceItems.Add(new ResourceItem(_object, _layer));
    }

    public void RemoveFromList(Transform _object)
    {
        // Only the first entry whose transform matches is removed, so a transform added twice
        // stays listed once. An unknown transform leaves the list unchanged.
        var removeItem = resourceItems.FirstOrDefault(item => item.resource == _object);
        if (removeItem != null)
        {
            resourceItems.Remove(removeItem);
        }
    }
}

[Serializable]
public class ResourceItem
{
    public Transform resource;
    public int resourceLayer;
    public CollectableGameObject colObj;

    public ResourceItem(Transform _resource, int _layer)
    {
        resource = _resource;
        resourceLayer = _layer;
        // For any other layer, colObj is left unset.
        if (resourceLayer == 8)
            colObj = resource.GetComponent<CollectableGameObject>();
    }
}
