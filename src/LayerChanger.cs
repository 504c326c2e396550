/*
 * Moves a canvas object onto another layer and sorting layer for a while, raising its sorting
 * order and shifting its local z. Later it undoes this and removes itself, its Canvas and its
 * GraphicRaycaster. SetLayers must run before ResetLayers, because ResetLayers restores the layer
 * names that SetLayers saved.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(GraphicRaycaster))]

public class LayerChanger : MonoBehaviour
{

    [Header("Change to:")]
    [SerializeField]
    protected string ChangeToLayer;

    [SerializeField]
    protected string ChangeToSortingLayer;

    [Header("Additional:")]
    [SerializeField]
    protected int IncreaseSortingOrder;

    [SerializeField]
    protected float IncreasePosZ;

    protected string OriginLayer;
    protected string OriginSortingLayer;

    private Canvas canvas;
    private GraphicRaycaster raycaster;

    /// <summary>
    /// Forces sorting override at order 2 and replaces the target values with Tutorial, +10 order
    /// and -10 z, overwriting inspector values. SetLayers calls this again, so order 2 becomes 12
    /// and ResetLayers brings it back to 2.
    /// </summary>
    void Awake()
    {
        canvas = GetComponent<Canvas>();
        raycaster = GetComponent<GraphicRaycaster>();
        canvas.overrideSorting = true;
        canvas.sortingOrder = 2;
        ChangeToLayer = "Tutorial";
        ChangeToSortingLayer = "Tutorial";
        IncreaseSortingOrder = 10;
        IncreasePosZ = -10;
    }

    public void ResetLayers()
    {
        transform.localPosition -= Vector3.forward * IncreasePosZ;
        gameObject.layer = LayerMask.NameToLayer(OriginLayer);
        Canvas canv = GetComponent<Canvas>();
        if (canv != null)
        {
            canv.sortingLayerID = SortingLayer.NameToID(OriginSortingLayer.ToString());
            canv.sortingOrder -= IncreaseSortingOrder;
        }
        // Destroying this component triggers OnDestroy, which also removes the Canvas and
        // GraphicRaycaster.
        Destroy(this);
    }
    public void SetLayers()
    {
        Awake();
        OriginLayer = LayerMask.LayerToName(gameObject.layer);
        transform.localPosition += Vector3.forward * IncreasePosZ;
        gameObject.layer = LayerMask.NameToLayer(ChangeToLayer);
        Canvas canv = GetComponent<Canvas>();
        if (canv != null)
        {
            OriginSortingLayer = SortingLayer.IDToName(canv.sortingLayerID);
            canv.sortingLayerID = SortingLayer.NameToID(ChangeToSortingLayer.ToString());
            canv.sortingOrder += IncreaseSortingOrder;
        }
    }

    public void OnDestroy()
    {
        Destroy(raycaster);
        Destroy(canvas);
    }
}
