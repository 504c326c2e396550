/*
 * Runs a list of UnityEvents one after another, each after its own delay, as the show or hide
 * sequence the caller picks. A coroutine drains a queue copied from the chosen list and clears
 * InProgress when the queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EventSequence : MonoBehaviour
{
	[System.Serializable]
	public struct SequenceCommand
	{
		public float Delay;
		public UnityEngine.Events.UnityEvent Event;
	}

	public float destroyPause;

	[SerializeField]
	private SequenceCommand[] ShowSequence;
	[SerializeField]
	private SequenceCommand[] HideSequence;
	
	private Queue<SequenceCommand> CommandsQueue
	{
		get; set;
	}

	private bool InProgress
	{
		get; set;
	}

	public void StartShowSequence()
	{
		StartSequence(ShowSequence);
	}

	public void StartHideSequence()
	{
		StartSequence(HideSequence);
	}

	private void StartSequence(IEnumerable<SequenceCommand> commands)
	{
		// Starting a new sequence replaces the queue and stops the running one.
		StopAllCoroutines();
		CommandsQueue = new Queue<SequenceCommand>(commands);
		InProgress = true;
		StartCoroutine(SequenceCoroutine());
	}

	private IEnumerator SequenceCoroutine()
	{
		yield return new WaitForEndOfFrame();
		while (CommandsQueue.Count > 0)
		{
			var command = CommandsQueue.Dequeue();
			// Delays add up: delays of 1 and 0.5 invoke at about 1 s and 1.5 s after the first end
			// of frame.
			yield return new WaitForSeconds(command.Delay);
			command.Event.Invoke();
		}
		InProgress = false;
	}
	
	public void DestroyObject()
    {
		Destroy(gameObject, destroyPause);
    }
}
