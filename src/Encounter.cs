/*
 * Runs one arena fight. When a Player enters the trigger, it spawns the current wave's enemies
 * into free spawn slots and queues any that don't fit; LateUpdate spawns the queued ones as slots
 * free up. Each spawned enemy reports its death to RemoveEnemyFromList, which starts the next wave
 * once no enemy is alive or queued, or ends the encounter after the last wave. Ending fires
 * instance and static events, plays the victory sound and may award a crown by combo score.
 * ResetEncounter returns the encounter to Waiting.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using ActionSystem;

public class Encounter : MonoBehaviour
{
    [SerializeField] string[] encounterNames;
    /// <summary>
    /// Picks a random entry on every read, so two reads can return different names.
    /// </summary>
    public string encounterName { get { return encounterNames[Random.Range(0, encounterNames.Length)]; } }

    [Header("Enemies")]
    public List<Enemy> encounterEnemies = new List<Enemy>();
    /// <summary>
    /// True only when nothing is queued and no enemy is alive; RemoveEnemyFromList waits on it
    /// before the next wave.
    /// </summary>
    public bool IsWaveOver { get { return waveQueue.Count <= 0 && !(encounterEnemies.Count > 0); } }
    Queue<Enemy> waveQueue = new Queue<Enemy>();
    /// <summary>
    /// One flag per spawn position, at the same index; a flag is true from spawn until that enemy's
    /// entry ends or the encounter resets.
    /// </summary>
    List<bool> filledLocation = new List<bool>();
    public Transform checkpointPosition;
    public Transform RandomSpawnPosition
    {
        get { return enemySpawnPositions[Random.Range(0, enemySpawnPositions.Count)]; }
    }

    /// <summary>
    /// Reads the encounter that CheckpointManager registered last, which is not necessarily this
    /// one.
    /// </summary>
    public static float GetEncounterLength { get { return CheckpointManager.GetLastEncounter().encounterLength; } }

    /// <summary>
    /// Shared by all encounters; the first Awake creates them, and quitting removes their
    /// listeners.
    /// </summary>
    public static UnityEvent<List<Enemy>> OnAnyEncounterStartEvents;
    public static UnityEvent OnAnyEncounterEndEvents;
    public static UnityEvent OnLateSpawnEvents;
    public UnityEvent OnEncounterStartEvents, OnEncounterEndEvents, OnPlayerDeathEvents;

    CutScenes cutScene;
    [SerializeField] List<GameObject> cutsceneObjects;

    [SerializeField] List<string> introEnemyTypes;
    [SerializeField] Transform lookPosition;

    private EncounterState encounterStatus;
    public enum EncounterState
    {
        Waiting,
        InProgress,
        Ended
    }

    [Tooltip("The waves that this encounter manager is managing")]
    [SerializeField]
    List<EncounterWave> waves;
    /// <summary>
    /// Index of the next wave to start; StartWave advances it after use.
    /// </summary>
    int waveIndex;
    

    [SerializeField] List<Transform> enemySpawnPositions;

    /// <summary>
    /// Sum of the damage dealt to enemies spawned here; it is reset when the encounter starts.
    /// </summary>
    int damageInEncounter;
    float encounterLength;

    ActionList actionList;

    [Header("Rewards")]
    [SerializeField] Transform crownSpawnPosition;
    [SerializeField] Vector3 crownSpawnOffset;
    [SerializeField] GameObject commonCrownPrefab;
    [SerializeField] GameObject paperCrownPrefab;
    /// <summary>
    /// The Player that triggered the encounter; crowns spawn at its position.
    /// </summary>
    Player pref;

    private void Awake()
    {
        if(OnAnyEncounterStartEvents == null)
        {
            OnAnyEncounterStartEvents = new UnityEvent<List<Enemy>>();
        }

        if (OnAnyEncounterEndEvents == null)
        {
            OnAnyEncounterEndEvents = new UnityEvent();
        }

        if(OnLateSpawnEvents == null)
        {
            OnLateSpawnEvents = new UnityEvent();
        }

        actionList = new ActionList();
    }
    private void Start()
    {
        encounterStatus = EncounterState.Waiting;
        for(int i = 0; i < enemySpawnPositions.Count; i++)
        {
            filledLocation.Add(false);
        }

        // Loads both crown prefabs from Resources when the common one is unassigned, which
        // replaces any paper prefab set in the inspector.
        if(commonCrownPrefab == null)
        {
            commonCrownPrefab = Resources.Load<GameObject>("ArenaCrown");
            paperCrownPrefab = Resources.Load<GameObject>("ArenaCrownPaper");
        }

        if (TelemetrySystem.instance != null)
        {
            // Telemetry keys are built from the GameObject's name and have to match the names used
            // when the timer is switched and deaths are counted.
            TelemetrySystem.instance.CreateDataPointInt(gameObject.name + " Player Deaths", "Encounter Deaths", "");
            TelemetrySystem.instance.CreateDataPointTimer(gameObject.name + " Timer", false, "Encounter Timers", "");
        }
    }

    private void OnApplicationQuit()
    {
       OnAnyEncounterStartEvents.RemoveAllListeners();
       OnAnyEncounterEndEvents.RemoveAllListeners();
       OnLateSpawnEvents.RemoveAllListeners();
    }

    /// <summary>
    /// Hooks only the death callback, unlike InitializeEnemy, which also frees the spawn slot when
    /// the enemy's entry ends.
    /// </summary>
    void InitializeCurrentEnemies()
    {
        foreach(Enemy e in encounterEnemies)
        {
            SetEnemyOnDeathAction(e);
        }
    }

    void InitializeEnemy(Enemy enemy)
    {
        SetEnemyOnDeathAction(enemy);
        enemy.onEntryEnd += OnEnemyEntryEnd;
    }

    /// <summary>
    /// Queues the wave's tutorial tasks if a TutorialTaskManager exists. It then spawns enemies
    /// into free slots in list order, queues the rest, and loads the wave's targeting weights into
    /// MasterAI. Last, it plays one random spawned enemy's sound.
    /// </summary>
    void StartWave()
    {
        TutorialTaskManager taskManager = FindObjectOfType<TutorialTaskManager>();

        if (taskManager != null)
        {
            foreach (PlayerTutorialTaskControls t in waves[waveIndex].playerTutorialTasks)
            {
                taskManager.AddTask(t);
            }
            foreach (TimedPromptTaskControls t in waves[waveIndex].timedPrompts)
            {
                taskManager.AddTask(t);
            }
        }

        for(int i = 0; i < waves[waveIndex].encounterEnemies.Count; i++)
        {
            // SpawnEnemy marks the slot as filled, so each pass finds the next free one; with 3
            // slots and 5 enemies, two go to waveQueue.
            Transform spawnPosition = GetOpenSpawnPosition();
            if(spawnPosition != null)
            {
                encounterEnemies.Add(SpawnEnemy(waves[waveIndex].encounterEnemies[i], spawnPosition));
                encounterEnemies[i].name += i;
            }
            else
            {
                waveQueue.Enqueue(waves[waveIndex].encounterEnemies[i]);
            }
        }

        MasterAI.LoadTargetData(waves[waveIndex].maxEncounterWeight, 
            waves[waveIndex].closeEncounterWeight, 1, waves[waveIndex].farEncounterWeight);

        // Advanced after the wave's data is read, so it ends up counting the waves already
        // started.
        waveIndex++;
        AudioManager.PlayEncounterSounds(encounterEnemies, true, 0);
    }

    /// <summary>
    /// Returns the first free position in list order, or null when every slot is filled.
    /// </summary>
    Transform GetOpenSpawnPosition()
    {
        for (int i = 0; i < filledLocation.Count; i++)
        {
            if (!filledLocation[i])
            {
                return enemySpawnPositions[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Times the encounter only while it is in progress, and spawns at most one queued enemy per
    /// frame, as soon as a slot is free.
    /// </summary>
    private void LateUpdate()
    {
        if (encounterStatus == EncounterState.InProgress)
        {
            encounterLength += Time.deltaTime;

            if (waveQueue.Count > 0)
            {
                Transform spawnPosition = GetOpenSpawnPosition();
                if (spawnPosition != null)
                {
                    encounterEnemies.Add(SpawnEnemy(waveQueue.Dequeue(), spawnPosition));
                    OnLateSpawnEvents.Invoke();
                }
            }
        }
    }

    private void Update()
    {
        actionList.Update(Time.deltaTime);
    }

    void SetEnemyOnDeathAction(Enemy enemy)
    {
        enemy.AddEventToDeathEvents(RemoveEnemyFromList);
    }

    /// <summary>
    /// With two waves, clearing the first leaves waveIndex at 1, below 2, so the second wave
    /// starts. Clearing the second leaves it at 2, and the encounter ends. Enemies still queued
    /// hold off both.
    /// </summary>
    void RemoveEnemyFromList(Enemy enemy)
    {
        encounterEnemies.Remove(enemy);

        if (encounterEnemies.Count == 0 && IsWaveOver)
        {
            if (waveIndex < waves.Count)
            {
                StartWave();
            }
            else
            {
                OnEncounterEndFunc();
            }
        }
    }

    void ClearLocations()
    {
        for (int i = 0; i < filledLocation.Count; i++) { filledLocation[i] = false; }
    }

    /// <summary>
    /// Fires only while Waiting, so entering again during or after the fight does nothing until
    /// ResetEncounter.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (encounterStatus == EncounterState.Waiting)
        {
            if (other.GetComponent<Player>())
            {
                OnEncounterStartFunc();
                if (checkpointPosition != null)
                {
                    // Moves the player's respawn point to this encounter's checkpoint.
                    other.GetComponent<CheckpointManager>().currentCheckpoint = checkpointPosition.position;
                }
                pref = other.GetComponent<Player>();
            }
        }
    }

    /// <summary>
    /// Sets InProgress before spawning so that LateUpdate can bring in queued enemies from the next
    /// frame. It also registers with CheckpointManager for the static accessors. Listeners of the
    /// static event get the live enemy list, which keeps changing as enemies spawn and die.
    /// </summary>
    public void OnEncounterStartFunc()
    {
        encounterStatus = EncounterState.InProgress;
        CheckpointManager.SetEncounter(this);
        StartWave();

        damageInEncounter = 0;
        encounterLength = 0;

        AudioManager.Instance.PlaySound("Encounter Start");

        OnEncounterStartEvents.Invoke();
        OnAnyEncounterStartEvents.Invoke(encounterEnemies);

        if (TelemetrySystem.instance != null)
        {
            TelemetrySystem.instance.ChangeStateOfTimer(gameObject.name + " Timer", true);
        }
    }

    public void OnEncounterEndFunc()
    {
        encounterStatus = EncounterState.Ended;
        MasterAI.ResetTargeting();
        OnEncounterEndEvents.Invoke();
        OnAnyEncounterEndEvents.Invoke();

        AudioManager.Instance.PlayVictorySound(0);
        GiveCrownReward();

        if (TelemetrySystem.instance != null)
        {
            TelemetrySystem.instance.ChangeStateOfTimer(gameObject.name + " Timer", false);
        }
    }

    public void OnEnemyEntryEnd(int indexToFree)
    {
        filledLocation[indexToFree] = false;
    }

    /// <summary>
    /// Needs a ComboManager: scoreIndex 0 earns a paper crown, 4 or more a common crown, and 1 to 3
    /// nothing. The crown appears at the player's position plus the offset and one unit up, and a
    /// Move action toward the player's position at that moment is queued.
    /// </summary>
    void GiveCrownReward()
    {
        ComboManager cm = FindObjectOfType<ComboManager>();
        if (!cm)
        {
            return;
        }

        if (cm.scoreIndex == 0)
        {
            GameObject paper = Instantiate(paperCrownPrefab, pref.transform.position + crownSpawnOffset + Vector3.up, Quaternion.identity);
            actionList.Add(new Move(pref.transform.position, paper, 1f));
        }
        else if (cm.scoreIndex >= 4)
        {
            GameObject common = Instantiate(commonCrownPrefab, pref.transform.position + crownSpawnOffset + Vector3.up, Quaternion.identity);
            actionList.Add(new Move(pref.transform.position, common, 1f));
        }
    }

    /// <summary>
    /// After the reset, the next trigger replays the encounter from the first wave; damage and time
    /// are reset when it starts again.
    /// </summary>
    public void ResetEncounter()
    {
        encounterStatus = EncounterState.Waiting;

        Debug.Log("Enemy Count " + encounterEnemies.Count);
        // Removed from the list before destruction so the death callback finds nothing left to
        // remove and no next wave starts; each leaves MasterAI's queue as a death would take it out.
        while (encounterEnemies.Count > 0)
        {
            Enemy e = encounterEnemies[0];
            encounterEnemies.Remove(e);
            e.AddHitStun(0.1f);
            MasterAI.RevokeDelegationPlacement(e);
            Destroy(e.gameObject);
        }

        waveIndex = 0;
        waveQueue.Clear();
        for (int i = 0; i < filledLocation.Count; i++)
        {
            filledLocation[i] = false;
        }

        MasterAI.ResetTargeting();
    }

    Enemy SpawnEnemy(Enemy enemy, Transform spawnPosition)
    {
        // The enemy appears 10 units above its spawn point; entryLocation holds the point itself.
        Enemy e = Instantiate(enemy, spawnPosition.position + (Vector3.up * 10), Quaternion.identity);
        // IndexOf expects spawnPosition to be one of enemySpawnPositions; entryIndex links the
        // enemy to its slot.
        int ind = enemySpawnPositions.IndexOf(spawnPosition);
        filledLocation[ind] = true;

        e.entryIndex = ind;
        e.entryLocation = enemySpawnPositions[ind].position;

        e.onDamaged += DamageDealtToEnemy;

        // introEnemyTypes[i] pairs with cutsceneObjects[i], so cutsceneObjects needs at least as
        // many entries. An intro not yet played runs when its type string matches the enemy's
        // class, e.g. "Archer" with an ArcherEnemy. "Sword" matches FastEnemy, and unknown strings
        // match no case.
        if (cutsceneObjects.Count > 0 && introEnemyTypes.Count > 0)
        {
            for (int i = 0; i < introEnemyTypes.Count; i++)
            {
                cutScene = cutsceneObjects[i].GetComponent<CutScenes>();
                if (!cutScene.AlreadyPlayed())
                {
                    switch (introEnemyTypes[i])
                    {
                        case "Basic":
                            if (e is BasicEnemy)
                            {
                                cutScene.PlayCutScene(e, "Basic");
                                if (lookPosition)
                                {
                                    e.SetLookPos(lookPosition);
                                }
                            }
                            break;
                        case "Archer":
                            if (e is ArcherEnemy)
                            {
                                cutScene.PlayCutScene(e, "Archer");
                                if (lookPosition)
                                {
                                    e.SetLookPos(lookPosition);
                                }
                            }
                            break;
                        case "Sword":
                            if (e is FastEnemy)
                            {
                                cutScene.PlayCutScene(e, "Sword");
                                if (lookPosition)
                                {
                                    e.SetLookPos(lookPosition);
                                }
                            }
                            break;
                        case "Heavy":
                            if (e is HeavyEnemy)
                            {
                                cutScene.PlayCutScene(e, "Heavy");
                                if (lookPosition)
                                {
                                    e.SetLookPos(lookPosition);
                                }
                            }
                            break;
                        case "Boss":
                            if (e is BossEnemy)
                            {
                                cutScene.PlayCutScene(e, "Boss");
                                if (lookPosition)
                                {
                                    e.SetLookPos(lookPosition);
                                }
                            }
                            break;
                    }
                }
            }
        }

        InitializeEnemy(e);
        return e;
    }

    /// <summary>
    /// Fires this encounter's player-death events and adds one to its death telemetry.
    /// </summary>
    internal void OnPlayerDeath()
    {
        OnPlayerDeathEvents.Invoke();

        if (TelemetrySystem.instance != null)
        {
            TelemetrySystem.instance.IncrementDataPointInt(gameObject.name + " Player Deaths", 1);
        }
    }

    /// <summary>
    /// Returns the damage dealt to enemies of the encounter that CheckpointManager registered last.
    /// </summary>
    internal static int GetEncounterPlayerDamage()
    {
        return CheckpointManager.GetLastEncounter().damageInEncounter;
    }

    void DamageDealtToEnemy(DamageData data)
    {
        // Each hit is truncated to int before it is added: two hits of 2.7 add 4, not 5.4.
        damageInEncounter += (int)data.damage;
    }
}

[System.Serializable]
public class EncounterWave
{
    [Header("Enemies")]
    public List<Enemy> encounterEnemies;

    [Header("Prompts")]
    public List<PlayerTutorialTaskControls> playerTutorialTasks;
    public List<TimedPromptTaskControls> timedPrompts;

    [Header("Targeting Info")]
    [Range(1, 10)]
    public int maxEncounterWeight = 1;
    [Range(1, 10)]
    public int closeEncounterWeight = 1;
    [Range(1, 10)]
    public int farEncounterWeight = 1;
}
