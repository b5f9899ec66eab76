/*
 * Defines an asset that holds a list of AudioSource settings. AudioManager creates one AudioSource
 * per entry and calls InitSrc to copy that entry's clip, mixer group and playback settings onto
 * it.
 */
using UnityEngine.Audio;
using UnityEngine;

[CreateAssetMenu(fileName = "Sources", menuName = "ScriptableObjects/AudioSrcList")]
public class AudioSrcList : ScriptableObject
{
    public SerializableAudioSrc[] sources;
}

[System.Serializable]
public class SerializableAudioSrc
{
    public AudioClip clip;
    public AudioMixerGroup group;
    public bool mute;
    public bool bypassEffects;
    public bool bypassListenerEffects;
    public bool bypassReverbZones;
    public bool playOnAwake = true;
    public bool loop;
    /// <summary>
    /// Range attributes only bound the inspector fields; InitSrc copies the values unchanged.
    /// </summary>
    [Range(0, 256)]
    public int priority = 128;
    [Range(0, 1)]
    public float volume = 1;
    [Range(-3, 3)]
    public float pitch = 1;
    [Range(-1, 1)]
    public float stereoPan;
    [Range(0, 1)]
    public float spatialBlend;
    [Range(0, 1.1f)]
    public float reverbZoneMix = 1;

    /// <summary>
    /// Assigns each field to the matching AudioSource property. The clip's name is the key that
    /// AudioManager uses to look the source up.
    /// </summary>
    public void InitSrc(ref AudioSource Src)
    {
        Src.clip = clip;
        Src.outputAudioMixerGroup = group;
        Src.mute = mute;
        Src.bypassEffects = bypassEffects;
        Src.bypassListenerEffects = bypassListenerEffects;
        Src.bypassReverbZones = bypassReverbZones;
        Src.playOnAwake = playOnAwake;
        Src.loop = loop;
        Src.priority = priority;
        Src.volume = volume;
        Src.pitch = pitch;
        Src.panStereo = stereoPan;
        Src.spatialBlend = spatialBlend;
        Src.reverbZoneMix = reverbZoneMix;
    }
}
