using UnityEngine;

public class SetActiveByTutorial : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
		// Shown only until the tutorial is complete, checked once at start.
		gameObject.SetActive(!TutorialController.IsTutorialComplete);
    }

}
