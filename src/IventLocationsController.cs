/*
 * Holds the shared settings asset and a list of event locations.
 */
using System.Collections.Generic;
using UnityEngine;

public class IventLocationsController : MonoBehaviour
{
    public IventLocationsSettings locationsSettings;
    public List<IventLocation> iventLocations;

}
