using UnityEngine;

public class MainMenuMusicController : MonoBehaviour
{
    AudioSource src;

    // Awake, since a focus callback can come before Start.
    void Awake()
    {
        src = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Pause keeps the playback position, so regaining focus resumes the track.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if(focus)
            src.Play();
        else
            src.Pause();
    }
}
