using UnityEngine;
using UnityEngine.Events;

using UnityEngine.UI;// Required when Using UI elements


/// <summary>
/// Builds one PlayerStats from the creation screen's choices, then on Confirm saves it and hands it
/// to the game manager.
/// </summary>
public class DemoPlayerManager : MonoBehaviour
{

    private PlayerClass playerClass;    // class stored inside player controller
    private GameManager gameManager;    // object created when game maneger is created

    [Tooltip("Event for show MainUI")]
    public UnityEvent showUIScreen;

    [Tooltip("Event for show LoadingScreen")]
    public UnityEvent showLoadingScreen;

    public Image mainIcon;      // the image that shows the chosen class icon

    // Icons
    public Sprite manInventor, manPirate, manSailor;
    public Sprite womanInventor, womanPirate, womanSailor;

    PlayerStats newPlayerStats = new PlayerStats();

    /// <summary>
    /// Order matters: SetPirate runs before the game manager lookup, so a missing tagged object
    /// throws only after the icon is set.
    /// </summary>
    public void OnEnable()
    {
        showUIScreen.Invoke();              // starts new screen for main menu (controlled by class switcher method)
        SetPirate();                        // starts pirate class to make an icon on opening
        gameManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameManager>(); // stores proper game manager
        // The ID is read once on enable, so every player confirmed during one activation gets the
        // same localID.
        newPlayerStats.localID = GameManager.currentID; // add number when new user is created (it is not just a ranking number, AND MUST BE UNIQUE!)
    }

    /// <summary>
    /// Shows the loading screen first, then sets the name, so the saved and handed-over stats carry
    /// the typed name.
    /// </summary>
    public void Confirm(Text name)
    {
        showLoadingScreen.Invoke();         // starts loading screen

        SetPlayerName(name.text);           // starts method whit player name (it saves it in newPlayerStats for PlayerStats)

        new SaveLoadPlayer().SavePlayer(newPlayerStats); // save the new player

        gameManager.CreateNewPlayer(newPlayerStats); // use of gameMager.
    }

    public void SetPlayerName(string name)
    {
        newPlayerStats.playerName = name;   // storing name from new screen
    }

    /// <summary>
    /// True picks the man icons and false the woman icons; changing gender resets the class to
    /// Pirate.
    /// </summary>
    public void SetPlayerGender(bool gender)
    {
        newPlayerStats.playerGender = gender;   // storing gender from new screen
        SetPirate();    // when gender changes also image changes as pirat is first choice
    }

    /// <summary>
    /// The three class setters differ only in enum value and sprite pair, so a new class needs its
    /// own setter and two sprites.
    /// </summary>
    public void SetPirate()
    {
        playerClass = PlayerClass.Pirate;   // enum 
        newPlayerStats.playerClass = playerClass;   // storing class in new screen

        if (newPlayerStats.playerGender)
            mainIcon.sprite = manPirate;        // change image depending of the gender
        else
            mainIcon.sprite = womanPirate;      // change image depenfing of the gender
    }

    public void SetInventor()
    {
        playerClass = PlayerClass.Inventor;   // enum 
        newPlayerStats.playerClass = playerClass;   // storing class in new screen

        if (newPlayerStats.playerGender)
            mainIcon.sprite = manInventor;      // change image depending of the gender
        else
            mainIcon.sprite = womanInventor;    // change image depenfing of the gender
    }

    public void SetSailor()
    {
        playerClass = PlayerClass.Sailor;   // enum 
        newPlayerStats.playerClass = playerClass;   // storing class in new screen

        if (newPlayerStats.playerGender)
            mainIcon.sprite = manSailor;        // change image depending of the gender
        else
            mainIcon.sprite = womanSailor;      // change image depenfing of the gender
    }
}
