using UnityEngine;

/// <summary>
/// One tip of the loading screen: the localization key of its title and text, and its picture.
/// </summary>
[System.Serializable]
public class ScenePresentation
{
    public string loadingScreenDescription;
    public Sprite backgroundImage;
}
