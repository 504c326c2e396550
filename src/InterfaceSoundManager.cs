using UnityEngine;

/// <summary>
/// Sounds of the interface: items picked up, put down and touched, and the panels opening and
/// closing. Each plays its clip once on the interface's AudioSource; an unset clip is skipped.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class InterfaceSoundManager : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip upItem;
    public AudioClip downItem;
    public AudioClip touchItem;
    public AudioClip openInventory;
    public AudioClip openBox;
    public AudioClip openCraft;
    public AudioClip openTech;
    public AudioClip dieScreen;
    public AudioClip closeBox;
    public AudioClip closePage;

    [SoundBar]
    public float volume = 1f;

    private void Awake()
    {
        if (audioSource == null)
            audioSource = GetComponent<AudioSource>();
    }

    public void UpItem()
    {
        Play(upItem);
    }

    public void DownItem()
    {
        Play(downItem);
    }

    public void TouchItem()
    {
        Play(touchItem);
    }

    public void OpenInventory()
    {
        Play(openInventory);
    }

    public void OpenBox()
    {
        Play(openBox);
    }

    public void OpenCraft()
    {
        Play(openCraft);
    }

    public void OpenTech()
    {
        Play(openTech);
    }

    public void DieScreen()
    {
        Play(dieScreen);
    }

    public void CloseBox()
    {
        Play(closeBox);
    }

    public void ClosePage()
    {
        Play(closePage);
    }

    private void Play(AudioClip clip)
    {
        if (clip == null || audioSource == null)
            return;
        audioSource.PlayOneShot(clip, volume);
    }
}
