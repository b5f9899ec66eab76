using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Audio;

/// <summary>
/// Plays hover and click sounds on a Selectable through its own AudioSource routed to the chosen
/// mixer group.
/// </summary>
public class UIAudioManagement : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, ISelectHandler, IDeselectHandler
{

    // Hover sound clip
    public AudioClip hoverSound;

    // Click sound clip
    public AudioClip clickSound;

    // Reference to attached audiosource
    private AudioSource audioSource;

    // Reference the button's interactable variable
    private Selectable selectable;

    // Mixer group the added audiosource outputs to
    public AudioMixerGroup mixerGroup;

    // Flag so the hover sound plays only once
    private bool soundPlayed = false;


    // Start is called before the first frame update
    void Start()
    {
        selectable = GetComponent<Selectable>();

        // Adds an audiosource
        audioSource = gameObject.AddComponent<AudioSource>();
        // The added source outputs to the mixer group so UI sounds follow that group's volume.
        audioSource.outputAudioMixerGroup = mixerGroup;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover and select share one flag, so a pointer hover and a select on the same control
        // play the hover sound once.
        if (hoverSound != null && selectable != null && selectable.interactable && soundPlayed == false)
        {
                audioSource.PlayOneShot(hoverSound);
                soundPlayed = true; // Sets sound to play once only
                StartCoroutine(ResetSoundPlayed()); // Coroutine timer to reset the sound flag

        }

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (clickSound != null && selectable != null && selectable.interactable)
        {
            audioSource.PlayOneShot(clickSound);
        }

    }

    public void OnSelect(BaseEventData eventData)
    {
        if(hoverSound != null && selectable != null && selectable.interactable && soundPlayed == false)
        {
            audioSource.PlayOneShot(hoverSound);
            soundPlayed = true; // Sets sound to play once only
            StartCoroutine(ResetSoundPlayed()); // Coroutine timer to reset the sound flag
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        // Deselecting clears the flag at once, before the one second timer.
        soundPlayed = false;
    }

    private IEnumerator ResetSoundPlayed()
    {
        // Allows the hover sound again after one second even without a deselect.
        yield return new WaitForSeconds(1f);
        soundPlayed = false;
    }

}
