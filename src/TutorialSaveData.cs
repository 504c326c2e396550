/*
 * Serializable record of a tutorial's step, stage and completion flag.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialSaveData
{
	public string localID;
	public bool isComplete;
	public TutorialStep tutorialStep;
	public TutorialStage tutorialStage;

	public TutorialSaveData(TutorialStep step, TutorialStage stage, bool isComplete)
	{
		this.tutorialStep = step;
		this.tutorialStage = stage;
		this.isComplete = isComplete;
	}

	/// <summary>
	/// Marks the tutorial complete and sets step and stage to fixed values, whatever the current
	/// progress.
	/// </summary>
	public void CompleteTutorial()
	{
		tutorialStage = TutorialStage.CraftPannel;
		tutorialStep = TutorialStep.HighlightLearn;
		isComplete = true;
	}
}
