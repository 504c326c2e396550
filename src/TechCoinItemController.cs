/*
 * Controls one spot where a tech coin can appear on a recoverable resource. It registers with the
 * shared settings storage while enabled, which lets the storage pick it and call Raise. Raise
 * enables the resource with a guaranteed tech chance, waits the configured interval, and keeps it
 * up while anything in layerMask stays within radiusCast before disabling it again. Collecting the
 * resource disables it and stops the pending coroutine.
 */
using System.Collections;
using UnityEngine;

public class TechCoinItemController : MonoBehaviour
{
    public TechCoinSettingsStorage settingsStorageSO;
    private RecoverableResource recoverable;
    public CollectableGameObject collectable;
    private Coroutine showTech;
    public LayerMask layerMask; 
    public float radiusCast = 15f; 

    private void Awake() {
        recoverable =GetComponent<RecoverableResource>();
        // The radius from the settings asset replaces the inspector value at Awake.
        radiusCast = settingsStorageSO.techCoinSettings.radiusCast;
        DisableTech();
    }
    private void OnEnable() {
        settingsStorageSO.AddToList(this);
        collectable.disableResource += Collectable_disableResource;
    }
    private void OnDisable() {
        settingsStorageSO.RemoveFromList(this);
        collectable.disableResource -= Collectable_disableResource;
    }

    private void Collectable_disableResource(object sender, System.EventArgs e)
    {
        DisableTech();
        if(showTech != null) StopCoroutine(showTech);
    }

    private void DisableTech()
    {
        recoverable.isSaved = true;
        recoverable.timer = recoverable.noRecover;
    }
    private void EnableTech()
    {
        recoverable.timer = 1f;
        collectable.techChance = 1f;
    }
    public void Raise()
    {
        // Stopping any running ShowTech first keeps a single countdown per spot.
        if(showTech != null) StopCoroutine(showTech);
        showTech = StartCoroutine(ShowTech());
    }

    private IEnumerator ShowTech()
    {
        EnableTech();
        yield return new WaitForSeconds(settingsStorageSO.techCoinSettings.frequencyOfOccurrence);
        // Polled every physics step; the coin is hidden only once no collider on layerMask is
        // inside the sphere.
        while (Physics.CheckSphere(transform.position,radiusCast,layerMask)){
            yield return new WaitForFixedUpdate();
        }
        DisableTech();
    }
}
