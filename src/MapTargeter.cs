/*
 * Keeps a marker inside four boundary transforms while it follows a world target, and turns an
 * icon toward that target. SetTarget stores the target and its map rect, marks the component
 * initialised and restarts a coroutine that runs once per frame. OnEnable restarts that coroutine
 * only after the first SetTarget. Each frame the coroutine copies the target position and passes
 * it to CorrectPosition, which clamps the marker and rotates the icon. CenterOnTarget scrolls the
 * map content so the target's rect sits at the container's origin.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class MapTargeter : MonoBehaviour 
{
	public Transform            target;
	public RectTransform        targetRect;
	public Transform            centerPosition;
	public Transform            targetIcon;
	public RectTransform        containerRect;
	public ScrollRect           scrollRect;
	/// <summary>
	/// CorrectPosition reads index 0 as the top bound (max y), 1 as the right bound (max x), 2 as
	/// the bottom bound (min y) and 3 as the left bound (min x), so the list needs at least four
	/// entries.
	/// </summary>
	public List <Transform>     directions = new List <Transform> ();

	Coroutine       lokToTarget;

	bool            isInit;

	Vector3         point = default(Vector3);
	Vector3         direction = default(Vector3);
	Quaternion      rotat = default(Quaternion);

	void OnEnable ()
	{
		if (isInit)
		{
			if (lokToTarget != null)
			{
				StopCoroutine (lokToTarget);
			}
			lokToTarget = StartCoroutine (CorrectCoroutine ());
		}
	}

	public void SetTarget (Transform _target, RectTransform _targetRect)
	{
		target = _target;
		targetRect = _targetRect;

		isInit = true;

		if (lokToTarget != null)
		{
			StopCoroutine (lokToTarget);
		}
		lokToTarget = StartCoroutine (CorrectCoroutine ());
	}

	void OnDisable ()
	{
		StopAllCoroutines ();
	}

	/// <summary>
	/// The loop ends once the object leaves the active hierarchy, and OnDisable also stops it.
	/// </summary>
	IEnumerator CorrectCoroutine ()
	{
		while (gameObject.activeInHierarchy)
		{
			point = target.position;
			CorrectPosition (point);
			yield return null;
		}
	}

	void CorrectPosition (Vector3 _position)
	{
		if (_position.y > directions [0].position.y)
		{
			_position.y = directions [0].position.y;
		}
		if (_position.x > directions [1].position.x)
		{
			_position.x = directions [1].position.x;
		}
		if (_position.y < directions [2].position.y)
		{
			_position.y = directions [2].position.y;
		}
		if (_position.x < directions [3].position.x)
		{
			_position.x = directions [3].position.x;
		}

		transform.position = _position;

		direction = target.position - transform.position;

		if (direction != Vector3.zero)
		{
			rotat = Quaternion.LookRotation (direction);
		}

		// Vector3.Angle is unsigned (0 to 180), so sign mirrors it. A target at anchored x 0 or more
		// gives a negative z rotation.
		float     sign = targetRect.anchoredPosition.x >= 0f ? 1 * -1f : 1f;

		targetIcon.rotation = Quaternion.Euler (0f, 0f, sign * Vector3.Angle (direction, transform.up));
	}

	public void CenterOnTarget ()
	{
		scrollRect.StopMovement ();
		// Both axes are negated so the content moves by the opposite offset: a target at (120,
		// -40) puts the container at (-120, 40).
		containerRect.anchoredPosition = new Vector2 (targetRect.anchoredPosition.x * -1f, targetRect.anchoredPosition.y * -1f);
	}
}
