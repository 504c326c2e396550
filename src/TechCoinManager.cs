/*
 * Limits how many tech coins can appear and spawns them at random. CheckAvailableTechCoin sets a
 * cap from the prices of recipes unlocked at the player's level, scaled by the settings
 * multiplier. A coroutine then rolls every frequencyOfOccurrence seconds and asks the settings
 * asset to raise a random tech item. The chance of appearing shrinks as the player's collected
 * coins approach the cap. The coroutine runs from enable until disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
public class TechCoinManager : MonoBehaviour
{
    public PlayerStatsSO playerStatsSO;
    public RecipesStorage recipesStorage;
    public TechCoinSettingsStorage techCoinSettingsSO;
    [SerializeField]
    int availableToCollectTechCoin;
    [SerializeField]
    float currentRandom;
    [SerializeField]
    float currentChance;
    [SerializeField]
    int currentIndex;
    float multiplier;
    void OnEnable()
    {
        multiplier = techCoinSettingsSO.techCoinSettings.availableTechCoinMultiplier;
        CheckAvailableTechCoin();
        StartCoroutine(SpawnTechCoin());
    }
    void OnDisable()
    {
        StopAllCoroutines();
    }

    public void CheckAvailableTechCoin()
    {
        availableToCollectTechCoin = 0;
        for (int i = 0; i < recipesStorage.Recipes.Count; i++)
        {
            if (recipesStorage.Recipes[i].Level <= playerStatsSO.playerManager.currentPlayerStats.playerCurrentLevel)
            {
                availableToCollectTechCoin += recipesStorage.Recipes[i].price;
            }
        }
        // The sum is scaled and then truncated. For example, unlocked prices of 10 and 20 with a
        // multiplier of 1.5 give 45.
        availableToCollectTechCoin = (int)(availableToCollectTechCoin * multiplier);
        CanCollect();
    }

    public bool CanCollect()
    {
        if (playerStatsSO.playerManager.currentPlayerStats.collectedTechCoin < availableToCollectTechCoin)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    IEnumerator SpawnTechCoin()
    {
        while (true)
        {
            currentRandom = UnityEngine.Random.Range(0f, 1f);
            // The base chance is scaled by the share of the cap still uncollected. For example, a
            // chance of 0.2 with 15 of 45 collected gives 0.2 × (1 − 1/3) ≈ 0.133.
            currentChance = techCoinSettingsSO.techCoinSettings.chanceOfAppearance * (1 - (float)playerStatsSO.playerManager.currentPlayerStats.collectedTechCoin / availableToCollectTechCoin);
            if (currentRandom <= currentChance)
                techCoinSettingsSO.RaiseRandomTechItem();
            // Mirrors the asset's index into a serialized field so it can be seen on this
            // component.
            currentIndex = techCoinSettingsSO.currentIndex;
            yield return new WaitForSeconds(techCoinSettingsSO.techCoinSettings.frequencyOfOccurrence);
        }
    }
}
