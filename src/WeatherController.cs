/*
 * Picks one weather at start by a weighted random choice among the listed ids. It then sets the
 * light's color and intensity and spawns the weather's particle effect under the main camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Weather
{
    public string name;
    public int id;
    public Color lightColor;
    public float lightIntensity;
    public GameObject particle;
    public Vector3 offset;
}

[Serializable]
public class IdChance
{
    public int id;
    public float rarity;
}

public class WeatherController : MonoBehaviour
{
    public WeathersStorage weathersStorage;
    public List<IdChance> weathersIDs;
    public Light light;

    private ParticleSystem particle;
    private ParticleSystem subParticle;

    public void Start()
    {
        GenerateWeather();
    }

    public void GenerateWeather()
    {
        // With no listed ids, the weather is not changed.
        if (weathersIDs == null || weathersIDs.Count == 0)
        {
            return;
        }

        // Put in the order of weathersIDs, so myWeathers[i] goes with myIDs[i]; ids missing from
        // the storage are left out of both.
        List<Weather> myWeathers = weathersStorage.weathers.Where(w => weathersIDs.Any(we => we.id== w.id)).OrderBy(w => weathersIDs.FindIndex(we => we.id == w.id)).ToList();
        List<IdChance> myIDs = weathersIDs.Where(we => myWeathers.Any(w => w.id == we.id)).ToList();

        // When no listed id is found in the storage, nothing is picked.
        if (myWeathers.Count == 0)
        {
            return;
        }

        float maxChance = 0f;
        for (int i = 0; i < myWeathers.Count; i++)
        {
            maxChance += myIDs[i].rarity;
        }

        // Rarities act as weights. With rarities 1 and 3, the total is 4.
        float randomWeather = UnityEngine.Random.Range(0f, maxChance);

        int weatherIndex = 0;

        for (int i = 0; i < myWeathers.Count; i++)
        {
            // For a roll of 2.5, the roll is above 1, so 1 is subtracted, and the remaining 1.5
            // fits within 3, giving index 1.
            if (randomWeather <= myIDs[i].rarity)
            {
                weatherIndex = i;
                break;
            }
            randomWeather -= myIDs[i].rarity;
        }

        Debug.Log(myIDs[weatherIndex].id + "_____" + myWeathers[weatherIndex].id);

        Weather myWeather = myWeathers[weatherIndex];

        light.color = myWeather.lightColor;
        light.intensity = myWeather.lightIntensity;

        // Parenting the effect to the camera makes it follow the view, and the offset and a
        // 45-degree tilt are then applied locally.
        particle =
        Instantiate(myWeather.particle, Vector3.zero, Quaternion.identity, Camera.main.transform)
            .GetComponent<ParticleSystem>();

        particle.transform.localPosition = myWeather.offset;
        particle.transform.localRotation = Quaternion.Euler(new Vector3(-45, 0, 0));

        particle.Play();
        subParticle = particle.GetComponentInChildren<ParticleSystem>();
    }

    public void OnDestroy()
    {
        if (particle != null)
        {
            // The effect is a child of the camera, not of this object, so it has to be destroyed
            // here.
            Destroy(particle.gameObject);
        }
    }
}
