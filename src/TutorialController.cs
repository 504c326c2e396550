/*
 * Drives a step-by-step tutorial and keeps its progress in PlayerPrefs. Once the prefs storage has
 * loaded, LoadTutorial restores the saved TutorialSaveData and either resumes from the saved stage
 * or hides the obstacle object of a finished tutorial. ShowStep and ShowStage start a coroutine
 * that waits out an entity's pause and then creates the entity with a callback. When that callback
 * fires, CompleteStep or CompleteStage sets progress bits, advances the stage, reports analytics
 * and queues the next step by shifting the step flag one bit left. Most completions end in Save,
 * which writes the data as JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class TutorialController : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs keys: progressKey holds the step bit mask, tutorialDataKey the JSON of
    /// TutorialSaveData, and tutorialCompleteKey a 0/1 completion flag.
    /// </summary>
    public static readonly string progressKey = "TutorialProgress";
    public static readonly string tutorialDataKey = "TutorialData";
    public static readonly string tutorialCompleteKey = "TutorialComplete";
    public TutorialStep stepToPlay;
    public TutorialSaveData tutorialData;

    [SerializeField] PlayerPrefsStorage prefs;

    public static bool IsTutorialComplete
    {
        get
        {
            // Any nonzero stored value counts as complete; a missing key reads as 0, so false.
            return (PlayerPrefs.GetInt(tutorialCompleteKey, 0) != 0);
        }
        set
        {
            PlayerPrefs.SetInt(tutorialCompleteKey, (value) ? 1 : 0);
        }
    }
    /// <summary>
    /// Read as a bit mask of finished TutorialStep flags by IsStepCompleted, IsStageCompleted and
    /// IsTutorialCompleted. CompleteStep and CompleteStage set the bit of the step that ends.
    /// </summary>
    public static int TutorialProgress
    {
        get
        {
            return PlayerPrefs.GetInt(progressKey, 0);
        }
        set
        {
            PlayerPrefs.SetInt(progressKey, value);
        }
    }

    [SerializeField] TutorialStepEntity showQuestButtonEntity;
    [SerializeField] TutorialStepEntity showInventoryButtonEntity;
    [SerializeField] TutorialStepEntity showShopButtonEntity;
    [SerializeField] TutorialStepEntity showCraftButtonEntity;
    [SerializeField] List<TutorialStepEntity> StepEntities;

    public string obstacleName;


    private void Start()
    {
        // LoadTutorial reads PlayerPrefs, so it waits until the prefs storage reports it has
        // loaded; the ContainsDelegateToLoad check keeps the handler from being subscribed twice.
        if (prefs.IsUpdated)
        {
            LoadTutorial();
        }
        else
        {
            if (!prefs.ContainsDelegateToLoad(OnPrefsInited))
            {
                prefs.PrefsLoaded += OnPrefsInited;
            }
        }
    }

    public void OnPrefsInited(object sender, EventArgs args)
    {
        LoadTutorial();
    }

    public void LoadTutorial()
    {
        // An empty or missing string means no save exists, so a fresh tutorial starts at the
        // joystick step.
        if (PlayerPrefs.GetString(tutorialDataKey, string.Empty) != string.Empty)
        {
            // FromJsonOverwrite fills the existing tutorialData object rather than creating a new
            // one.
            JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString(tutorialDataKey), tutorialData);
        }
        else
        {
            tutorialData = new TutorialSaveData(TutorialStep.HighlightJoystick, TutorialStage.Joystick, false);
        }
        // Keeps the static flag in line with the loaded data.
        IsTutorialComplete = tutorialData.isComplete;
        if (!tutorialData.isComplete) { ContinueTutorial(); }
        else
        {
            // For a finished tutorial the object named obstacleName is deactivated; nothing
            // happens if no active object has that name.
            GameObject disabledObject = GameObject.Find(obstacleName);
            if (disabledObject != null) { disabledObject.SetActive(false); }
        }
    }

    //продолжает туториал в игровом цикле
    private void ContinueTutorial()
    {
        // Maps the saved stage to the step that opens it, so a resumed game replays the stage from
        // its first step; a stage with no case keeps the saved step.
        switch (tutorialData.tutorialStage)
        {
            case TutorialStage.Joystick:
                tutorialData.tutorialStep = TutorialStep.HighlightJoystick;
                break;

            case TutorialStage.TakeButton:
                tutorialData.tutorialStep = TutorialStep.HighlightTakeButton;
                break;

            case TutorialStage.InventoryItem1:
                tutorialData.tutorialStep = TutorialStep.HighlightInventoryButton;
                break;

            case TutorialStage.InventoryItem2:
                tutorialData.tutorialStep = TutorialStep.HighlightEquipButton1;
                break;

            case TutorialStage.InventoryItem3:
                tutorialData.tutorialStep = TutorialStep.HighlightEquipButton2;
                break;

            case TutorialStage.InventoryItem4:
                tutorialData.tutorialStep = TutorialStep.HighlightEquipButton3;
                break;

            case TutorialStage.InventoryNote:
                tutorialData.tutorialStep = TutorialStep.HighlightEquipButton4;
                break;

            case TutorialStage.QuestPanelQuest:
                tutorialData.tutorialStep = TutorialStep.HighlightQuestButton;
                break;

            case TutorialStage.ShopPannelShop:
                tutorialData.tutorialStep = TutorialStep.HighlightShopButton; 
                break;

            case TutorialStage.CraftPannel:
                tutorialData.tutorialStep = TutorialStep.HighlightCraftButtonInMenu;
                break;
        }
        ShowStage(tutorialData.tutorialStage);
    }

    /// <summary>
    /// Вызывается при активации триггера
    /// </summary>
    /// <param name="step">Данные активированного шага</param>
    public void CompleteStep(TutorialStep step)
    {
        // Sets the step's bit even when the tutorial is already complete; the property writes
        // straight to PlayerPrefs, so the bit survives the early return below even though Save is
        // skipped.
        TutorialProgress |= (int)step;
        tutorialData.tutorialStep = step;

        // SendLocReporter runs before the stage changes, so it reports the stage being left. Steps
        // without a case record the step but keep the stage.
        switch (step)
        {
            case TutorialStep.HighlightJoystick:
                SendLocReporter();
                tutorialData.tutorialStage = TutorialStage.TakeButton;
                break;

            case TutorialStep.HighlightTakeAllButton:
                SendLocReporter();
                tutorialData.tutorialStage = TutorialStage.InventoryItem1;
                break;

            case TutorialStep.HighlightEquipButton1:
                SendLocReporter();
                tutorialData.tutorialStage = TutorialStage.InventoryItem2;
                break;

            case TutorialStep.HighlightEquipButton2:
                SendLocReporter();
                tutorialData.tutorialStage = TutorialStage.InventoryItem3;
                break;

            case TutorialStep.HighlightEquipButton3:
                SendLocReporter();
                tutorialData.tutorialStage = TutorialStage.InventoryItem4;
                break;

            case TutorialStep.HighlightEquipButton4:
                SendLocReporter();
                tutorialData.tutorialStage = TutorialStage.InventoryNote;
                break;

            case TutorialStep.HighlightLearnButton:
                SendLocReporter();
                tutorialData.tutorialStage = TutorialStage.QuestPanelQuest;
                break;

            case TutorialStep.HighlightQuest:
                SendLocReporter();
                tutorialData.tutorialStage = TutorialStage.ShopPannelShop;
                break;

            case TutorialStep.HighlightOpenUseKey:
                SendLocReporter();
                tutorialData.tutorialStage = TutorialStage.CraftPannel;
                break;
        }

        //если туториал был завершен, выходим
        if (tutorialData.isComplete) { return; }

        tutorialData.tutorialStep = step;
        //если обучение ещё не пройдено до конца, продолжаем
        if (step != TutorialStep.HighlightLearn)
        {
            // The next step is the next flag bit: a step worth 8 is followed by the one worth 16.
            // TryShowStep skips it if that bit is already set.
            TryShowStep((TutorialStep)((int)step << 1));
        }
        //если дошли до конца обучения (показали последний шаг туториала), конец туториала
        else
        {
            // HighlightLearn ends the tutorial: report, then set both the saved and the static
            // completion flag.
            SendLocReporter();
            tutorialData.isComplete = true;
            TutorialController.IsTutorialComplete = true;
        }
        Save();
    }
    public void SendLocReporter()
    {
        // The step number sent is the stage's index in Enum.GetValues, which lists members in
        // order of their values, not the stage's numeric value itself.
        int locIndex = Array.IndexOf(Enum.GetValues(tutorialData.tutorialStage.GetType()), tutorialData.tutorialStage);
        TutorialLocalytics localytics = new TutorialLocalytics
        {
            tutorName = "Tutorial",
            stepName = tutorialData.tutorialStage.ToString(),
            stepNumber = locIndex
        };
        LocReporter.Tutorial(localytics.tutorName, localytics.stepNumber, localytics.stepName);
    }

    public void CompleteStage(TutorialStage stage)
    {
        // Marks the current step, not the stage, as done; the stage only advances here, from
        // Joystick to TakeButton.
        TutorialProgress |= (int)tutorialData.tutorialStep;
        switch (stage)
        {
            case TutorialStage.Joystick:

                SendLocReporter();
                tutorialData.tutorialStage = TutorialStage.TakeButton;
                break;
        }

        // HighlightQuest stops the chain; any other current step queues the step one bit above it.
        if (tutorialData.tutorialStep != TutorialStep.HighlightQuest)
        {
            TryShowStep((TutorialStep)((int)tutorialData.tutorialStep << 1));
        }
        Save();
    }

    /// <summary>
    /// Проверяем, не завершен ли туториал
    /// </summary>
    public static bool IsTutorialCompleted()
    {

        // Builds the mask of every TutorialStep value; the tutorial counts as completed only when
        // the saved mask equals it exactly.
        var progressTypes = Enum.GetValues(typeof(TutorialStep));
        int targetProgress = 0;
        foreach (TutorialStep type in progressTypes)
        {
            targetProgress |= (int)type;
        }
        return TutorialProgress == targetProgress;
    }

    /// <summary>
    /// проверяет, завершен ли шаг туториала
    /// </summary>
    /// <param name="step">Шаг туториала</param>
    /// <returns>true, если пройден</returns>
    public bool IsStepCompleted(TutorialStep step)
    {
        // True only when every bit of the step's value is set in the saved mask.
        return (TutorialProgress & (int)step) == (int)step;
    }

    /// <summary>
    /// проверяет, завершен ли этап туториала
    /// </summary>
    /// <param name="stage">Этап туториала</param>
    /// <returns>true, если пройден</returns>
    public bool IsStageCompleted(TutorialStage stage)
    {
        // Tests the stage's own integer value against the same mask that steps fill.
        return (TutorialProgress & (int)stage) == (int)stage;
    }


    /// <summary>
    /// создаем объект для отображения туториала
    /// </summary>
    /// <param name="step">Шаг туториала</param>
    public void ShowStep(TutorialStep step)
    {
        // Find returns null when no entity has this type, and the coroutine then ends without
        // showing anything.
        var stepEntity = StepEntities.Find(e => e.type == step);
        this.StartCoroutine(StartStepWithPause(stepEntity, step));
    }

    /// <summary>
    /// создаем объект для отображения туториала
    /// </summary>
    /// <param name="stage">Этап туториала</param>
    public void ShowStage(TutorialStage stage)
    {
        // Joystick and TakeButton use list entities, all five inventory stages share
        // showInventoryButtonEntity, and the rest have their own entities; each case uses the
        // stage overload, so finishing it calls CompleteStage.
        switch (stage)
        {
            case TutorialStage.Joystick:
                var stepEntity = StepEntities.Find(e => e.type == TutorialStep.HighlightJoystick);
                this.StartCoroutine(StartStepWithPause(stepEntity));
                break;

            case TutorialStage.TakeButton:
                var takeButtonEntity = StepEntities.Find(e => e.type == TutorialStep.HighlightTakeButton);
                this.StartCoroutine(StartStepWithPause(takeButtonEntity));
                break;

            case TutorialStage.InventoryItem1:
                this.StartCoroutine(StartStepWithPause(showInventoryButtonEntity));
                break;

            case TutorialStage.InventoryItem2:
                this.StartCoroutine(StartStepWithPause(showInventoryButtonEntity));
                break;

            case TutorialStage.InventoryItem3:
				this.StartCoroutine(StartStepWithPause(showInventoryButtonEntity));
                break;

            case TutorialStage.InventoryItem4:
                this.StartCoroutine(StartStepWithPause(showInventoryButtonEntity));
                break;

            case TutorialStage.InventoryNote:
				this.StartCoroutine(StartStepWithPause(showInventoryButtonEntity));
                break;

            case TutorialStage.QuestPanelQuest:
                this.StartCoroutine(StartStepWithPause(showQuestButtonEntity));
                break;

            case TutorialStage.ShopPannelShop:
                this.StartCoroutine(StartStepWithPause(showShopButtonEntity));
                break;

            case TutorialStage.CraftPannel:
                this.StartCoroutine( StartStepWithPause(showCraftButtonEntity));
                break;
        }
    }

    public IEnumerator StartStepWithPause(TutorialStepEntity stepEntity, TutorialStep step)
    {
        if (stepEntity != null)
        {
            yield return new WaitForSeconds(stepEntity.pauseBeforeStart);
            // The callback runs when the entity is triggered and completes the exact step that was
            // shown.
            stepEntity.CreateEntity(() => { CompleteStep(step); });
        }
    }

    public IEnumerator StartStepWithPause(TutorialStepEntity stepEntity)
    {
        if (stepEntity != null)
        {
            yield return new WaitForSeconds(stepEntity.pauseBeforeStart);
            // The lambda reads tutorialData.tutorialStage when it runs, not when the entity was
            // created.
            stepEntity.CreateEntity(() => { CompleteStage(tutorialData.tutorialStage); });
        }
    }

    /// <summary>
    /// запускает показ шага туториала, если он не был показан до этого
    /// </summary>
    /// <param name="step">Шаг туториала</param>
    /// <returns>true, если шаг был показан впервые</returns>
    public bool TryShowStep(TutorialStep step)
    {
        // A step already set in the progress mask is never shown again.
        if (!IsStepCompleted(step))
        {
            ShowStep(step);
            return true;
        }
        return false;
    }

    /// <summary>
    /// запускает показ этапа туториала
    /// </summary>
    /// <param name="stage">Этап туториала</param>
    /// <returns>всегда true</returns>
    public bool TryShowStage(TutorialStage stage)
    {
        ShowStage(stage);
        return true;
    }

    [ContextMenu("DeleteData")]
    public void DeleteTutorialData()
    {
        // tutorialCompleteKey is left as it is.
        PlayerPrefs.DeleteKey(progressKey);
        PlayerPrefs.DeleteKey(tutorialDataKey);
    }
    [ContextMenu("RestartTutorial")]
    public void RestartTutorial()
    {
        DeleteTutorialData();
        // Only the in-memory data is reset; nothing is saved until a step completes and calls
        // Save.
        tutorialData = new TutorialSaveData(TutorialStep.HighlightJoystick, TutorialStage.Joystick, false);
        // Progress was just deleted, so the joystick step's bit is clear and TryShowStep shows it.
        TryShowStep(TutorialStep.HighlightJoystick);
    }
    [ContextMenu("PlayStep")]
    public void PlayStep()
    {
        TryShowStep(stepToPlay);
    }

    public void Save()
    {
        // Stamps the data with GameManager.currentID before serialising.
        tutorialData.localID = GameManager.currentID;
        // The same JSON goes into the prefs storage as a string record and straight into
        // PlayerPrefs.
        prefs.AddRecord(new PrefRecord(PrefType.String, tutorialDataKey, JsonUtility.ToJson(tutorialData)));
        PlayerPrefs.SetString(tutorialDataKey, JsonUtility.ToJson(tutorialData));
    }
    public void CompleteTutor()
    {
        // Destroys the object of one active EventSequence, if one exists.
        EventSequence evSeq = FindObjectOfType<EventSequence>();
        if (evSeq != null) { Destroy(evSeq.gameObject); }
        GameObject disabledObject = GameObject.Find(obstacleName);
        if (disabledObject != null) { disabledObject.SetActive(false); }
        // IsTutorialComplete is not set here; LoadTutorial copies tutorialData.isComplete into it
        // on the next load.
        tutorialData.CompleteTutorial();
        Save();
    }

    public void OnDestroy()
    {
        // Unsubscribes only if the handler is registered, since Start subscribes only when prefs
        // had not loaded yet.
        if (this.prefs.ContainsDelegateToLoad(OnPrefsInited))
        {
            this.prefs.PrefsLoaded -= OnPrefsInited;
        }
    }
}
