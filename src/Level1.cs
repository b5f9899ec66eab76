using UnityEngine;

public class Level1 : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Passing 0 as the argument starts the music at once; OnDestroy calls the same toggle to
        // stop it.
        AudioManager.Instance.TogglePlaceholderMusic(0.0f);
        AudioManager.Instance.SetPlaceholderVolume(.2f);
    }

    private void OnDestroy()
    {
        // The AudioManager may already be gone during scene unload or quit, so check before
        // touching it.
        if(AudioManager.Instance != null)
        {
            // The call toggles, so only call it while music plays, or it would start the music
            // again.
            if (AudioManager.Instance.MusicIsPlaying)
            {
                AudioManager.Instance.TogglePlaceholderMusic(0.0f);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
