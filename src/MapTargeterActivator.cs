/*
 * Shows this object's map marker only while the object's mesh is off screen. Init activates the
 * targeter object and passes it the target through SetTarget. OnEnable calls Init when
 * workAfterStart is set, Update switches the marker by visibility, and OnDisable hides it.
 */
using UnityEngine;


public class MapTargeterActivator : MonoBehaviour 
{
	public Transform        targeter;
	public Transform        target;
	public RectTransform    targetRect;
	public bool             workAfterStart = true;

	Renderer                thisRenderer;
	bool                    isInited;

	void OnEnable ()
	{
		// With no MeshRenderer present, thisRenderer stays null and Update never changes the
		// marker.
		thisRenderer = GetComponent <MeshRenderer> ();

		if (workAfterStart)
		{
			Init ();
		}
	}

	public void Init ()
	{
		isInited = true;
		targeter.gameObject.SetActive (true);
		targeter.gameObject.GetComponent <MapTargeter> ().SetTarget (target, targetRect);
	}

	void Update ()
	{
		if (thisRenderer != null && isInited)
		{
			// Once Init has run, the marker shows only while the object is drawn by no camera.
			if (thisRenderer.isVisible)
			{
				targeter.gameObject.SetActive (false);
			}
			else
			{
				targeter.gameObject.SetActive (true);
			}
		}
	}

	void OnDisable ()
	{
		if (isInited)
		{
			isInited = false;
			targeter.gameObject.SetActive (false);
		}
	}
}
