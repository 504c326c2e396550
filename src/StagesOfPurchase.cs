/// <summary>
/// Stage of an in-app purchase.
/// </summary>
public enum StagesOfPurchase
{
    StartPurchase,
    PurchaseSuccess,
    PurchaseFailed
}
