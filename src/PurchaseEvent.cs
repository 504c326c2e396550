/*
 * Serializable record pairing a purchase identifier with the stage that purchase has reached.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PurchaseEvent
{
    public string purchaseID;
    public StagesOfPurchase stageOfPurchase;

    public PurchaseEvent(string _purchaseID, StagesOfPurchase _stage)
    {
        purchaseID = _purchaseID;
        stageOfPurchase = _stage;
    }
}
