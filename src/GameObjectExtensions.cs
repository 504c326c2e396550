using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// Sets the object's layer and, when asked, the layer of every object below it.
    /// </summary>
    public static void SetLayer(this GameObject gameObject, int layer, bool includeChildren = false)
    {
        gameObject.layer = layer;
        if (!includeChildren)
        {
            return;
        }
        foreach (Transform child in gameObject.transform)
        {
            child.gameObject.SetLayer(layer, true);
        }
    }
}
