/*
 * Reports level-ups and purchases to Adjust. LevelUpEvent picks a token from levelUpTokens by the
 * player's level. PurchaseEvent starts ConvertCurrency, which asks the apilayer convert endpoint
 * for the USD value, cuts googleInterestRate from it and passes the result to SendPurchaseEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using com.adjust.sdk;

public class AdjustReporter : MonoBehaviour
{
    public PlayerStatsSO statsSO;

    /// <summary>
    /// Handle of the conversion that is still running, or null once it has finished.
    /// </summary>
    Coroutine getRightValue = null;

    public float googleInterestRate = 0.3f;

    public string purchaseToken = "YOUR_PURCHASE_EVENT_TOKEN";

    public List<string> levelUpTokens = new List<string>();

    public string convertURLPrefix = "https://apilayer.net/api/convert?access_key=YOUR_APILAYER_ACCESS_KEY&from=";
    readonly string convertURLSufix = "&to=USD&amount=";

    public void LevelUpEvent()
    {
        int level = statsSO.playerManager.currentPlayerStats.playerCurrentLevel;
        Debug.Log("Adjust event, new level - " + level);
        // Level is a 1-based index into levelUpTokens: level 3 sends levelUpTokens[2], and a level
        // above the token count sends nothing.
        if (level <= levelUpTokens.Count)
        {
            AdjustEvent levelUp = new AdjustEvent(levelUpTokens[level - 1]);
            Adjust.trackEvent(levelUp);
        }
    }

    public void PurchaseEvent(float _price, string _currency)
    {
        if (statsSO.IsDeveloper())
        {
            return;
        }

        // A purchase that arrives while an earlier conversion is still waiting cancels that
        // conversion, so only the latest purchase is reported.
        if (getRightValue != null)
        {
            StopCoroutine(getRightValue);
        }

        getRightValue = StartCoroutine(ConvertCurrency(_price, _currency));
    }

    IEnumerator ConvertCurrency(float _price, string _currency)
    {
        // Gold coin prices are not converted and send no event.
        if (_currency != "gold_coin")
        {
            // For example, EUR and 4.99 give a query ending in from=EUR&to=USD&amount=4.99.
            string url = convertURLPrefix + _currency + convertURLSufix + _price;

            UnityWebRequest www = UnityWebRequest.Get(url);

            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                try
                {
                    Debug.Log(www.downloadHandler.text);
                    ConvertRequest conversion = JsonUtility.FromJson<ConvertRequest>(www.downloadHandler.text);
                    // With the default rate of 0.3, a converted result of 10 is reported as 7 USD
                    // revenue.
                    SendPurchaseEvent((float)conversion.result * (1 - googleInterestRate), _currency);
                }
                catch (Exception e)
                {
                    Debug.Log(e.Message);
                }
            }
        }

        getRightValue = null;

        yield return null;
    }

    void SendPurchaseEvent(float _price, string _currency)
    {
        AdjustEvent purchase = new AdjustEvent(purchaseToken);
        purchase.setRevenue(_price, "USD");
        Adjust.trackEvent(purchase);
    }
}

[Serializable]
public class ConvertPoint
{
    public string from, to;
    public double amount;
}
