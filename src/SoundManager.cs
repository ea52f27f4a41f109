using UnityEngine;

/// <summary>
/// Plays sound effects, and starts the music at the start of a day.
/// </summary>
public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
    [Header("References")]
    [SerializeField] private AudioSource audioSource;

    [Header("Sounds")]
    [SerializeField] private AudioClip confirmSound;
    [SerializeField] private AudioClip cursorSound;

    /// <summary>
    /// A null clip plays nothing.
    /// </summary>
    public void PlayOneShot(AudioClip clip)
    {
        if (clip == null) return;
        audioSource.PlayOneShot(clip);
    }

    public void PlayConfirmSound()
    {
        PlayOneShot(confirmSound);
    }

    public void PlayCursorSound()
    {
        PlayOneShot(cursorSound);
    }

    /// <summary>
    /// The day's music is the playlist BgmManager holds (the one the player chose).
    /// </summary>
    public void PlayDefaultMusic()
    {
        if (BgmManager.IsValid())
        {
            BgmManager.Instance.Play();
        }
    }
}
