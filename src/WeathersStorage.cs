/*
 * An asset holding the list of weathers that WeatherController looks up by id.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "WeathersStorage", menuName = "Support/WeathersStorage")]
public class WeathersStorage : ScriptableObject
{
    public List<Weather> weathers;
}
