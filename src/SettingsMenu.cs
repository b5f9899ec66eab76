using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using TMPro;
using UnityEngine.UI;
using static PlayerController;

/// <summary>
/// Temporary script to adjust settings such as fullscreen on/off and resoultion.
/// </summary>
public class SettingsMenu : MonoBehaviour
{
    public List<ScreenResolution> resolutions = new List<ScreenResolution>();
    public Toggle screenToggle;
    public Toggle vsyncToggle;
    private int resolutionType;
    public TMP_Text resolutionLabel;

    public AudioMixer audioMixer;
    public TMP_Text masterValue;
    public TMP_Text musicValue;
    public TMP_Text sfxValue;
    public Slider masterSlider;
    public Slider musicSlider;
    public Slider sfxSlider;

    private PlayerController.ControlType lastControl;

    // Start is called before the first frame update
    private void Start()
    {
        // Starts the controls from the live screen state, so opening the menu changes nothing
        // until ApplyChanges.
        screenToggle.isOn = Screen.fullScreen; // apply the toggle value to the current screen
        if (QualitySettings.vSyncCount == 0) { vsyncToggle.isOn = false; } else { vsyncToggle.isOn = true; } // apply the toggle value to current gameplay

        bool foundRes = false;
        // Go through all the resolution options and convert the current resolution to the approriate option
        for(int i = 0; i < resolutions.Count; i++)
        {
            // The loop does not break, so if the list holds duplicates the last match is chosen.
            if (Screen.width == resolutions[i].horizontal && Screen.height == resolutions[i].vertical)
            {
                foundRes = true;
                resolutionType = i;
                ResLabelUpdate();
            }
        }
        // Adds the current resolution when it is not in the list, so the label always shows a
        // valid entry and an apply keeps the present size.
        if (!foundRes) // if the starting resultion is not in the list add it.
        {
            ScreenResolution newRes = new ScreenResolution();
            newRes.horizontal = Screen.width;
            newRes.vertical = Screen.height;
            resolutions.Add(newRes);
            resolutionType = resolutions.Count - 1;
            ResLabelUpdate();
        }

        // If the Audio manager did not initialize, set sliders to the default value
        if (!AudioManager.Initialized)
        {
            Debug.LogError("really really bad. audio manager didn't load...");
            masterSlider.value = 1;
            musicSlider.value = 1;
            sfxSlider.value = 1;
            masterValue.text = "100";
            musicValue.text = "100";
            sfxValue.text = "100";
        }

        // Set Master volume
        float tempVol = 0;
        // Mixer values are in decibels; DBToFloat turns them into the slider's linear range, shown
        // as a percentage.
        audioMixer.GetFloat("MasterVol", out tempVol);
        masterSlider.value = AudioManager.DBToFloat(tempVol);

        // Set Music Volume
        audioMixer.GetFloat("MusicVol", out tempVol);
        musicSlider.value = AudioManager.DBToFloat(tempVol);

        // Set SFX Volume
        audioMixer.GetFloat("SFXVol", out tempVol);
        sfxSlider.value = AudioManager.DBToFloat(tempVol);

        // Initialize vol values, displayed as percentages from 0-100 using vols that were gotten from the audio mixer.
        masterValue.text = (Mathf.RoundToInt((masterSlider.value * 100))).ToString();
        musicValue.text = (Mathf.RoundToInt((musicSlider.value * 100))).ToString();
        sfxValue.text = (Mathf.RoundToInt((sfxSlider.value * 100))).ToString();
    }

    private void OnEnable()
    {
        // Remembers the control mode before forcing menu control.
        lastControl = PlayerController.Instance.ActiveControl;
        PlayerController.Instance.SetActiveControlMode(PlayerController.ControlType.Menu);
    }

    private void OnDisable()
    {
        PlayerController.Instance.SetActiveControlMode(lastControl);
    }

    public void ResLButton()
    {
        // Stepping is clamped at both ends, not wrapped.
        resolutionType--;
        if (resolutionType < 0)
        {
            resolutionType = 0;
        }
        ResLabelUpdate(); // Update the label.
    }

    public void ResRButton()
    {
        resolutionType++;
        if (resolutionType > resolutions.Count - 1)
        {
            resolutionType = resolutions.Count - 1;
        }
        ResLabelUpdate(); // Update the label.
    }

    public void ResLabelUpdate()
    {

        resolutionLabel.text = resolutions[resolutionType].horizontal.ToString() + " x " + resolutions[resolutionType].vertical.ToString();
    }

    public void ApplyChanges() // Sets the current resolution and vsync value to what is selected. Should be connected to the changes button. Should try to keep this as the simple "apply changes"
    {
        if (vsyncToggle.isOn) { QualitySettings.vSyncCount = 1; }
        else { QualitySettings.vSyncCount = 0; }
        // The fullscreen flag goes straight from the toggle, so resolution, fullscreen and vsync
        // all apply together only here.
        Screen.SetResolution(resolutions[resolutionType].horizontal, resolutions[resolutionType].vertical, screenToggle.isOn);
    }

    // Sets the master volume in the audio mixer. Also Displays the volume as a percentage.
    public void SetMasterVolume()
    {
        // Example: a slider value of 0.756 shows as 76.
        masterValue.text = (Mathf.RoundToInt((masterSlider.value * 100))).ToString();

        // Convert percentage to dB value
        float dB = AudioManager.FloatToDB(masterSlider.value);
        audioMixer.SetFloat("MasterVol", dB);
        // The dB value is stored under the same key as the mixer parameter; it is written to disk
        // only when SaveAudioSettings calls PlayerPrefs.Save.
        PlayerPrefs.SetFloat("MasterVol", dB);
    }

    // Sets the music volume in the audio mixer. Also Displays the volume as a percentage
    public void SetMusicVolume()
    {
        musicValue.text = (Mathf.RoundToInt((musicSlider.value * 100))).ToString();

        // Convert percentage to dB value
        float dB = AudioManager.FloatToDB(musicSlider.value);
        audioMixer.SetFloat("MusicVol", dB);
        PlayerPrefs.SetFloat("MusicVol", dB);
    }

    // Sets the SFX volume in the audio mixer. Also Displays the volume as a percentage
    public void SetSFXVolume()
    {
        sfxValue.text = (Mathf.RoundToInt((sfxSlider.value * 100))).ToString();

        // Convert percentage to dB value
        float dB = AudioManager.FloatToDB(sfxSlider.value);
        audioMixer.SetFloat("SFXVol", dB);
        PlayerPrefs.SetFloat("SFXVol", dB);
    }

    public void SaveAudioSettings()
    {
        PlayerPrefs.Save();
    }


}
