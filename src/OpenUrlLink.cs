/*
 * Opens the address held in urlLink through Application.OpenURL when OpenLink is called.
 */
using UnityEngine;

public class OpenUrlLink : MonoBehaviour
{
    public string urlLink;

    public void OpenLink()
    {
        Application.OpenURL(urlLink);
    }
}
