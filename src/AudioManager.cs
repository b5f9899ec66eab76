/*
 * Keeps one persistent audio object that owns an AudioSource for each entry of a serialized source
 * list, addresses each source by the integer index its clip name maps to, and plays, stops or
 * re-levels sources on request. Instance finds an existing manager or loads one from Resources.
 * Awake builds the sources and applies saved mixer levels before it sets initialized. An
 * ActionList, ticked in Update, carries the timed fades and end callback of PlayOverkrillMusic.
 * OnApplicationFocus also reads and writes currentMusicSource. Static helpers convert between
 * linear volume and decibels and play clips on callers' sources.
 */
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine;
using UnityEngine.SceneManagement;
using ActionSystem;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set only at the end of Awake's first-instance path, after the sources and saved levels are
    /// in place; Initialized reads it through Instance.
    /// </summary>
    private bool initialized = false;

    private static AudioManager _instance;
    /// <summary>
    /// Set on application quit so that Instance stops finding or spawning a manager during shutdown
    /// and just returns what _instance holds.
    /// </summary>
    private static bool quitGame = false;

    /// <summary>
    /// Resolves the manager lazily: an existing one in the loaded scenes comes first, otherwise a
    /// copy of the Resources prefab named AudioManager is created and kept across scene loads.
    /// Instantiating runs that copy's Awake, which registers it already, so the GetComponent
    /// assignment stores the same object.
    /// </summary>
    public static AudioManager Instance
    {
        get
        {
            if (_instance == null && !quitGame)
            {
                _instance = FindObjectOfType<AudioManager>();

                if (_instance == null)
                {
                    GameObject loadedGO = Instantiate(Resources.Load<GameObject>("AudioManager"));
                    _instance = loadedGO.GetComponent<AudioManager>();

                    DontDestroyOnLoad(loadedGO);
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Reading this can create the manager, because it goes through Instance.
    /// </summary>
    public static bool Initialized
    {
        get { return Instance.initialized; }
    }

    [SerializeField] private AudioMixer mixer;

    [SerializeField] private AudioSrcList srcList;

    /// <summary>
    /// Maps each clip name in srcList to that entry's index in audioSources; InitSources builds it
    /// once.
    /// </summary>
    private Dictionary<string, int> sourceNameMap;
    /// <summary>
    /// Index of the source whose clip is named Placeholder, used for one-shots and PlayPlaceholder;
    /// stays -1 when no clip has that name.
    /// </summary>
    private int placeholderKey = -1;
    private AudioSource[] audioSources;

    /// <summary>
    /// Tracks only TogglePlaceholderMusic's state; calling PlaySound or StopSound on the level
    /// theme leaves it unchanged.
    /// </summary>
    private bool musPlaying = false;

    /// <summary>
    /// Holds the overkrill fades and end call; PlayOverkrillMusic clears it when a new overkrill
    /// replaces a running one.
    /// </summary>
    ActionList al = new ActionList();
    /// <summary>
    /// The overkrill source now playing, or null; the three end callbacks reset it, and
    /// OnApplicationFocus mutes and restores it.
    /// </summary>
    AudioSource currentMusicSource;
    /// <summary>
    /// Volume of currentMusicSource saved when focus is lost and given back when focus returns.
    /// </summary>
    float focusVolume;
    /// <summary>
    /// Level-theme volume captured when an overkrill starts while none is running; the fade-back
    /// aims at this level.
    /// </summary>
    float themeVolume;

    /// <summary>
    /// Converts a string name to its associated source key value. If the sound doesn't exist in the source list,
    /// -1 is returned.
    /// </summary>
    /// <param name="name">Sound name.</param>
    /// <returns>Associated source key value or -1 if sound doesn't exist.</returns>
    public int FindSoundKey(string name)
    {
        int key;
        // A miss logs a message and returns -1 in place of an index.
        if (sourceNameMap.TryGetValue(name, out key))
        {
            return key;
        }
        else
        {
            Debug.Log("A sound with name \"" + name + "\" does not exist as a mapped sound.");
            return -1;
        }
    }

    /// <summary>
    /// Key overloads index audioSources directly; a key is the position of the entry in
    /// srcList.sources, as FindSoundKey returns it.
    /// </summary>
    public void PlaySound(int key, float delay = 0)
    {
        audioSources[key].PlayDelayed(delay);
    }

    public void StopSound(int key)
    {
        audioSources[key].Stop();
    }

    /// <summary>
    /// Name overloads resolve the key through FindSoundKey on every call, one dictionary lookup
    /// each.
    /// </summary>
    public void PlaySound(string name, float delay = 0)
    {
        int soundKey = FindSoundKey(name);
        audioSources[soundKey]?.PlayDelayed(delay);
    }

    public void StopSound(string name)
    {
        int soundKey = FindSoundKey(name);
        audioSources[soundKey]?.Stop();
    }

    /// <summary>
    /// One-shots share the placeholder source, so they overlap each other and play through that
    /// source's mixer group and settings.
    /// </summary>
    public void PlayOneShot(AudioClip clip, float volume = 1)
    {
        audioSources[placeholderKey].PlayOneShot(clip, volume);
    }

    /// <summary>
    /// Skips the clip while the placeholder source reports isPlaying.
    /// </summary>
    public void PlayOneShotSp(AudioClip clip, float volume = 1)
    {
        if (!audioSources[placeholderKey].isPlaying)
        {
            audioSources[placeholderKey].PlayOneShot(clip, volume);
        }
    }

    /// <summary>
    /// The first manager registers itself, survives scene loads, builds its sources and applies
    /// saved levels; any later copy destroys its own GameObject at once.
    /// </summary>
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);

            InitSources();
            InitPrefs();

            initialized = true;
        } 
        else if (_instance != this)
        {
            DestroyImmediate(gameObject);
        }
    }

    /// <summary>
    /// Flags shutdown before this component is destroyed, so Instance does not create a new manager
    /// while objects are torn down.
    /// </summary>
    private void OnApplicationQuit()
    {
        quitGame = true;
        Destroy(this);
    }

    /// <summary>
    /// Losing focus pauses the level theme, saves the running overkrill's volume and mutes it.
    /// Regaining focus plays the theme and restores that volume, except while a scene named
    /// MainMenuScene is loaded.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if(!focus)
        {           
            audioSources[FindSoundKey("Level Theme")].Pause();
            if(currentMusicSource != null)
            {
                focusVolume = currentMusicSource.volume;
                currentMusicSource.volume = 0;
            }
        }
        else if(!SceneManager.GetSceneByName("MainMenuScene").isLoaded)
        {
            audioSources[FindSoundKey("Level Theme")].Play();
            if (currentMusicSource != null)
            {
                currentMusicSource.volume = focusVolume;
            }
        }
    }

    private void Update()
    {
        // Time.deltaTime is scaled, so the overkrill fades and end call speed up or slow down with
        // Time.timeScale.
        al.Update(Time.deltaTime);
    }

    /// <summary>
    /// Adds one AudioSource component per srcList entry to this GameObject, so each source's index
    /// equals its entry's position and its key.
    /// </summary>
    private void InitSources()
    {
        sourceNameMap = new Dictionary<string, int>();
        audioSources = new AudioSource[srcList.sources.Length];

        for (var i = 0; i < srcList.sources.Length; i++)
        {
            if (srcList.sources[i].clip.name == "Placeholder")
            {
                placeholderKey = i;
            }

            // Dictionary.Add throws on a repeated name, so every clip name in the list has to be
            // unique.
            sourceNameMap.Add(srcList.sources[i].clip.name, i);

            audioSources[i] = gameObject.AddComponent<AudioSource>();
            // Copies the entry's clip, routing and playback settings onto the new component.
            srcList.sources[i].InitSrc(ref audioSources[i]);
        }
    }

    /// <summary>
    /// Applies each saved level only when its PlayerPrefs key exists; otherwise the mixer keeps its
    /// own value. Stored values reach the mixer as they are, without going through FloatToDB.
    /// </summary>
    private void InitPrefs()
    {
        if (PlayerPrefs.HasKey("MasterVol"))
        {
            float masterVol = PlayerPrefs.GetFloat("MasterVol");
            mixer.SetFloat("MasterVol", masterVol);
        }
        if (PlayerPrefs.HasKey("MusicVol"))
        {
            float musicVol = PlayerPrefs.GetFloat("MusicVol");
            mixer.SetFloat("MusicVol", musicVol);
        }
        if (PlayerPrefs.HasKey("SFXVol"))
        {
            float sFx = PlayerPrefs.GetFloat("SFXVol");
            mixer.SetFloat("SFXVol", sFx);
        }
    }

    /// <summary>
    ///Converts 0.00 to 1.00 to -96.00 to 0.00 for the mixer 
    /// </summary>
    public static float FloatToDB(float val)
    {
        val = Mathf.Clamp01(val);
        // The input is clamped first. Zero maps to the -96 floor, and any other value maps to 20 *
        // log10(val). For example, 0.5 gives 20 * -0.301, about -6.02 dB, and 1 gives 0 dB.
        if (val == 0)
        {
            return -96f;
        }
        else
        {
            return 20f * Mathf.Log10(val);
        }
    }

    /// <summary>
    /// Converts -96 to 0 to 0 to 1
    /// </summary>
    public static float DBToFloat(float db)
    {
        // Clamps to -96..0 and inverts FloatToDB: -6.02 dB gives about 0.5, while the floor of -96
        // gives 10^-4.8, about 0.0000158, rather than 0.
        db = Mathf.Clamp(db, -96f, 0f);
        return Mathf.Pow(10f, db / 20);
    }

    public void PlayPlaceholder(float delay = 0)
    {
        audioSources[placeholderKey].PlayDelayed(delay);
    }

    public bool MusicIsPlaying
    {
        get { return musPlaying; }
    }

    /// <summary>
    /// Flips musPlaying, then starts the level theme after delay or stops it to match the new
    /// state.
    /// </summary>
    public void TogglePlaceholderMusic(float delay = 0)
    {
        musPlaying = !musPlaying;
        if (musPlaying)
        {
            PlaySound("Level Theme", delay);
        }
        else
        {
            StopSound("Level Theme");
        }
    }

    /// <summary>
    /// Sets the level theme source's own volume rather than a mixer level; the default is 0.2.
    /// </summary>
    public void SetPlaceholderVolume(float volume = 0.2f)
    {
        audioSources[FindSoundKey("Level Theme")].volume = volume;
    }

    public static void PlayRandom(AudioSource src, AudioClip[] clips, float volumeScale = 1f)
    {
        // The int Random.Range excludes its max, so any index from 0 to Length-1 can be drawn.
        AudioClip ac = clips[Random.Range(0, clips.Length)];
        src.PlayOneShot(ac, volumeScale);
    }

    /// <summary>
    /// With playRandom, soundsToPlay is first capped at the enemy count, and any index already used
    /// is drawn again. So 5 sounds asked of 3 enemies plays each enemy once, and an empty list
    /// plays nothing. Without playRandom, the first soundsToPlay enemies play in list order.
    /// </summary>
    public static void PlayEncounterSounds(List<Enemy> enemies, bool playRandom, float delay = 0f, int soundsToPlay = 1)
    {
        if(playRandom)
        {
            List<int> usedIndex = new List<int>();
            if(soundsToPlay > enemies.Count)
            {
                soundsToPlay = enemies.Count;
            }

            int i = 0;
            while (i < soundsToPlay)
            {
                int index = Random.Range(0, enemies.Count);

                if (usedIndex.Contains(index))
                    continue;

                usedIndex.Add(index);

                enemies[index].GetComponent<AudioSource>()?.PlayDelayed(delay);
                i++;
            }
        }
        else
        {
            for(int i = 0; i < soundsToPlay; i++)
            {
                enemies[i].GetComponent<AudioSource>()?.PlayDelayed(delay);
            }
        }
    }

    /// <summary>
    /// Holds each track's original source volume, captured the first time that track is chosen (-1
    /// means not yet). It is written back before each play because the fade leaves the source at 0.
    /// </summary>
    private float normalOverkrillVol = -1;
    
    private float banjoOverkrillVol = -1;

    private float truckOverkrillVol = -1;

    /// <summary>
    /// Counters that callers adjust by signed amounts; the manager only stores and returns them.
    /// </summary>
    public void AddAttacksPlaying(int add)
    {
        enemyAttackPlaying += add;
    }

    public int GetAttacksPlaying()
    {
        return enemyAttackPlaying;
    }

    public void AddDamagePlaying(int add)
    {
        enemyDamagePlaying += add;
    }

    public int GetDamagePlaying()
    {
        return enemyDamagePlaying;
    }

    public void AddDeathPlaying(int add)
    {
        enemyDeathPlaying += add;
    }

    public int GetDeathPlaying()
    {
        return enemyDeathPlaying;
    }

    private int enemyAttackPlaying = 0;
    private int enemyDamagePlaying = 0;
    private int enemyDeathPlaying = 0;

    public void PlayOverkrillMusic(float duration)
    {
        // Draws 1..100: a 1 picks one rare track, a 100 picks another, and any other value picks
        // the usual one. Each rare track therefore has a 1 in 100 chance and the usual track 98 in
        // 100.
        int key = FindSoundKey("Level Theme");

        int music;
        System.Action endEvent;

        // The int Random.Range excludes its max, so this draws 1..100.
        int rand = Random.Range(1, 101);

        if(rand == 1)
        {
            music = FindSoundKey("HD02-BanjoTime-ASmith");
            endEvent = BanjoOverkrillEnd;

            if(banjoOverkrillVol == -1)
            {
                banjoOverkrillVol = audioSources[music].volume;
            }
            audioSources[music].volume = banjoOverkrillVol;
        }
        else if(rand == 100)
        {
            music = FindSoundKey("GM05-GrittyGuitarBlues-JDoe");
            endEvent = TruckOverkrillEnd;

            if (truckOverkrillVol == -1)
            {
                truckOverkrillVol = audioSources[music].volume;
            }
            audioSources[music].volume = truckOverkrillVol;
        }
        else
        {
            music = FindSoundKey("RP05-EatMyDust-JDoe");
            endEvent = NormalOverkrillEnd;

            if (normalOverkrillVol == -1)
            {
                normalOverkrillVol = audioSources[music].volume;
            }
            audioSources[music].volume = normalOverkrillVol;
        }

        // The level theme is muted while the overkrill track plays, then faded back to this
        // captured level. An overkrill started while one still runs takes over from it: the
        // earlier fades and end call are dropped, its track stops, and the theme's level stays the
        // one captured before it.
        if (currentMusicSource != null)
        {
            al.Clear();
            currentMusicSource.Stop();
        }
        else
        {
            themeVolume = audioSources[key].volume;
        }
        audioSources[key].volume = 0;

        audioSources[music].Play();
        currentMusicSource = audioSources[music];

        // Splits duration into 85% play and 15% blend: a duration of 10 gives 8.5 and 1.5, and the
        // end call's time of 8.5 + 1.5 equals the full 10.
        float musDuration = duration - duration * 0.15f;
        float blendDuration = duration - musDuration;

        // The track fades toward 0 and the theme toward themeVolume, each given the blend and play
        // spans.
        al.Add(new AudioFadeAction(audioSources[music], 0, blendDuration, musDuration));
        al.Add(new AudioFadeAction(audioSources[key], themeVolume, blendDuration, musDuration));
        al.Add(new Call(endEvent, musDuration + blendDuration));
    }

    /// <summary>
    /// Each end callback stops its own track and clears currentMusicSource, which lets the next
    /// overkrill capture a fresh themeVolume.
    /// </summary>
    private void NormalOverkrillEnd()
    {
        int normal = FindSoundKey("RP05-EatMyDust-JDoe");
        audioSources[normal].Stop();
        currentMusicSource = null;
    }

    private void BanjoOverkrillEnd()
    {
        int banjo = FindSoundKey("HD02-BanjoTime-ASmith");
        audioSources[banjo].Stop();
        currentMusicSource = null;
    }

    private void TruckOverkrillEnd()
    {
        int truck = FindSoundKey("GM05-GrittyGuitarBlues-JDoe");
        audioSources[truck].Stop();
        currentMusicSource = null;
    }

    /// <summary>
    /// Sets or reads a source's own volume by name, separate from the mixer group levels;
    /// FinalSceneShow reads the level theme's volume this way.
    /// </summary>
    public void SetAudioSourceLevel(string sourceName, float volume)
    {
        int key = FindSoundKey(sourceName);
        audioSources[key].volume = volume;
    }

    public float GetAudioSourceLevel(string sourceName)
    {
        int key = FindSoundKey(sourceName);
        return audioSources[key].volume;
    }

    [SerializeField] private AudioClip[] playerVictoryClips;

    /// <summary>
    /// Plays the chosen victory clip as a one-shot on the placeholder source at 0.7 volume scale;
    /// an index out of range only logs a warning.
    /// </summary>
    public void PlayVictorySound(int index)
    {
        if (index < 0 || index >= playerVictoryClips.Length)
        {
            Debug.LogWarning("Given index is out of range.");
        }
        else
        {
            audioSources[placeholderKey].PlayOneShot(playerVictoryClips[index], 0.7f);
        }
    }

    [SerializeField]private AudioClip[] playerComboScoreClips;

    /// <summary>
    /// Works like PlayVictorySound, but with the combo clips at full volume scale.
    /// </summary>
    public void PlayComboStageUp(int index)
    {
        if (index < 0 || index >= playerComboScoreClips.Length)
        {
            Debug.LogWarning("Given index is out of range.");
        }
        else
        {
            audioSources[placeholderKey].PlayOneShot(playerComboScoreClips[index]);
        }
    }
}
