using static PlayerController;
using System;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// This is what lets us spawn our constructs.
/// </summary>
public class ConstructSpawner : PlayerAbility
{
    private GameObject construct;
    private ConstructQueue cq;
    private AI.Flocking.BoidManager km;
    private System.Action spawnFunc;
    readonly int denyAudio;
    private EndLagManager endLagManager;
    private string constructAction;

    /// <summary>
    /// Constructor for our construct spawner. We pass in necessary variables.
    /// </summary>
    /// <param name="pRef"> Player object</param>
    /// <param name="_construct">Prefab construct object</param>
    /// <param name="_km"> Boids manager object</param>
    /// <param name="c"> The type of this construct spawner</param>
    /// <param name="action"> Specific type of ability for the construct spawner to handle</param>
    public ConstructSpawner(Player pRef, GameObject _construct, AI.Flocking.BoidManager _km, ControlType c, string action) : base(0, pRef, c, ActionType.done, action)
    {
        construct = _construct;
        cq = UnityEngine.Object.FindAnyObjectByType<ConstructQueue>();
        km = _km;
        constructAction = action;

        // The first matching component wins, so a prefab carrying several construct components
        // spawns as the earliest one in this chain.
        if (_construct.GetComponent<KrillCannon>() != null)
        {
            spawnFunc = SpawnCannon;
        }
        else if (_construct.GetComponentInChildren<KrillHammer>() != null)
        {
            spawnFunc = SpawnHammer;
        }
        else if (_construct.GetComponent<KrillHookshot>() != null)
        {
            spawnFunc = SpawnHookshot;
        }
        else if (_construct.GetComponent<KrillShield>() != null)
        {
            spawnFunc = SpawnShield;
        }
        else if (_construct.GetComponent<KrillScissors>() != null)
        {
            spawnFunc = SpawnScissors;
        }
        else if (_construct.GetComponent<KrillTwister>() != null)
        {
            spawnFunc = SpawnTwister;
        }
        else
        {
            // With no match spawnFunc stays null, and DoAction still starts end lag even though
            // nothing can spawn.
            Debug.LogError("ConstructSpawner constructor was not passed a valid construct!");
        }

        // Looked up once here rather than on every failed spawn.
        denyAudio = AudioManager.Instance.FindSoundKey("Krill_NotEnoughMeter");
    }

    // Called when we perform this ability
    public override void DoAction(InputAction.CallbackContext c)
    {
        // Input during end lag is dropped outright, so it gives no error sound and no meter check.
        if (endLagManager != null && endLagManager.IsInEndLag())
        {
            return;
        }

        // If no construct queue was found in the constructor, find one lying somewhere in the scene
        if (cq == null)
        {
            // The queue may not exist yet when abilities are built, so it is searched for again on
            // use.
            cq = UnityEngine.Object.FindAnyObjectByType<ConstructQueue>();
        }

        spawnFunc?.Invoke();

        // End lag starts after every press outside end lag, even when the spawn failed for lack of
        // meter.
        if (endLagManager != null)
        {
            // An action with no registered duration gives 0, which ends the lag on the next
            // manager update.
            float constructEndLag = endLagManager.GetConstructEndLagDuration(constructAction);
            endLagManager.StartEndLag(constructEndLag); 
        }
    }

    /// <summary>
    /// Function is simply called to handle the spawn procedure of each construct.
    /// </summary>
    /// <param name="prefab"> Construct </param>
    /// <param name="krillCost"> Cost of yellow krill to make this construct puns all this</param>
    GameObject HandleConstructSpawn(GameObject prefab, float krillCost)
    {
        // If we don't have enough krill to purchase the construct, return after flagging it as being an invalid purchase.
        if (pRef.krill < krillCost || pRef.dead)
        {
            PlayerIconHandler pih = UnityEngine.Object.FindObjectOfType<PlayerIconHandler>();
            pih?.ShakeKrillGauge();
            return null;
        }

        GameObject target;

        // The last enemy hit is kept only while alive; otherwise the default target is used, which
        // may be none.
        if (pRef.lastEnemyAttacked != null && !pRef.lastEnemyAttacked.GetComponent<Enemy>().IsDead)
        {
            target = pRef.lastEnemyAttacked;
        }
        else
        {
            Enemy e = pRef.FindDefaultTarget();
            if (e)
            {
                target = e.gameObject;
            }
            else
            {
                target = null;
            }
        }

        // Meter is taken only after the instance exists, so a refused purchase never spends
        // anything.
        GameObject spawnedConstruct = UnityEngine.Object.Instantiate(prefab, pRef.transform.position, pRef.transform.rotation);

        // Since we're spawning a construct, we need to subtract our purchase cost from our krill count
        pRef.OnKrillChange(-krillCost);

        // Set the target of our construct to our last attacked enemy in the focused area.
        spawnedConstruct.GetComponent<KrillConstruct>().target = target;
        return spawnedConstruct;
    }

    /// <summary>
    /// High-Level function for our cannon construct spawning
    /// </summary>
    void SpawnCannon()
    {
        // Null here means the purchase was refused.
        GameObject savedConstruct = HandleConstructSpawn(construct, construct.GetComponent<KrillConstruct>().krillCost);

        // Telemetry counts attempts, including refused ones, because it runs before the success
        // check.
        if (TelemetrySystem.instance != null)
        { 
            TelemetrySystem.instance.IncrementDataPointInt("Amount of Time Cannon Construct was use", 1);
        }

        // About our savedConstruct---terrible naming but whatever..
        // This function tries to spawn the construct set to this script.
        // Now, we make a nullcheck in our if statement here in case we didn't have enough krill to purchase it.
        // If we did spawn the construct correctly, we then make a reference to our th player 
        // We just made and additionally make a reference to our construct queue.
        // If our construct queue is valid, we finally play our audio.
        if (savedConstruct)
        {

            savedConstruct.GetComponent<KrillCannon>().pRef = pRef;

            // Overkrill is read at spawn time, so the cannon keeps the flag even if overkrill ends
            // later.
            if (pRef.overkrill)
            {
                savedConstruct.GetComponent<KrillCannon>().shotDamage.fromOverkrill = true;
            }

            // The cost is already paid at this point, so a missing queue only mutes the spawn
            // sound.
            if (cq)
            {
                pAudio.PlayConstructSound();
                // Each construct uses its own pair of voice arguments: cannon 2-4, hammer 0-2,
                // shield 4-6, twister 6-8, hookshot 8-10, scissors 10-12.
                pAudio.PlayConstructVoice(2, 4);
            }
        }
        else
        {
            pAudio.PlayError();
        }
    }
    /// <summary>
    /// High-Level spawning function for our hammer construct.
    /// </summary>
    void SpawnHammer()
    {
        GameObject savedConstruct = HandleConstructSpawn(construct, construct.GetComponent<KrillConstruct>().krillCost);

        if (TelemetrySystem.instance != null)
        {
            TelemetrySystem.instance.IncrementDataPointInt("Amount of Time Hammer Construct was use", 1);
        }

        if (savedConstruct)
        {
            // The hammer follows the player only in swarm mode, and in solo mode it stays where it
            // was spawned.
            if (PlayerController.Instance.ActiveControl == ControlType.Swarm)
            {
                savedConstruct.transform.SetParent(pRef.transform);
            }
            if (cq)
            {
                pAudio.PlayConstructSound();
                pAudio.PlayConstructVoice(0, 2);
            }
        }
        else
        {
            pAudio.PlayError();
        }

    }
    /// <summary>
    /// High-Level spawning function for our Twister Construct
    /// </summary>
    void SpawnTwister()
    {
        if (TelemetrySystem.instance != null)
        {
            TelemetrySystem.instance.IncrementDataPointInt("Amount of Time Twister Construct was use", 1);
        }

        if (HandleConstructSpawn(construct, construct.GetComponent<KrillConstruct>().krillCost))
        {
            if (cq)
            {
                pAudio.PlayConstructSound();
                pAudio.PlayConstructVoice(6, 8);
            }
        }
        else
        {
            pAudio.PlayError();
        }
    }
    /// <summary>
    /// High-Level spawning function for our Hookshot construct.
    /// </summary>
    void SpawnHookshot()
    {
        GameObject savedConstruct = HandleConstructSpawn(construct, construct.GetComponent<KrillConstruct>().krillCost);

        if (TelemetrySystem.instance != null)
        {
            TelemetrySystem.instance.IncrementDataPointInt("Amount of Time Hookshot Construct was use", 1);
        }


        if (savedConstruct)
        {
            // The hookshot pulls toward the player object, not toward the construct's target.
            savedConstruct.GetComponent<KrillHookshot>().pullTarget = pRef.gameObject;
            if (cq)
            {
                pAudio.PlayConstructSound();
                pAudio.PlayConstructVoice(8, 10);
            }
        }
        else
        {
            pAudio.PlayError();
        }
    }
    /// <summary>
    /// High-level spawning function for our Shield construct.
    /// </summary>
    void SpawnShield()
    {
        GameObject savedConstruct = HandleConstructSpawn(construct, construct.GetComponent<KrillConstruct>().krillCost);

        if (TelemetrySystem.instance != null)
        {
            TelemetrySystem.instance.IncrementDataPointInt("Amount of Time Shield Construct was use", 1);
        }


        if (savedConstruct)
        {
            if (cq)
            {
                pAudio.PlayConstructSound();
                pAudio.PlayConstructVoice(4, 6);
            }
            // Shield damage is reset on every shield spawn, so a new shield starts from zero.
            pRef.constructShielding = true;
            pRef.constructShieldDamage = 0;


        }
        else
        {
            pAudio.PlayError();
        }
    }
    /// <summary>
    /// High-Level spawning function for our Scissors Construct.
    /// </summary>
    void SpawnScissors()
    {
        GameObject savedConstruct = HandleConstructSpawn(construct, construct.GetComponent<KrillConstruct>().krillCost);

        if (TelemetrySystem.instance != null)
        {
            TelemetrySystem.instance.IncrementDataPointInt("Amount of Time Scissors Construct was use", 1);
        }


        if (savedConstruct)
        {

            // Scissors are parented in solo mode, which is the opposite of the hammer.
            if (PlayerController.Instance.ActiveControl == ControlType.Solo)
            {
                savedConstruct.transform.SetParent(pRef.transform);
            }

            // Ensure the construct spawns exactly in front of the player
            savedConstruct.transform.position = pRef.transform.position + pRef.transform.forward * 1f;
            // The offset of 1 is in world units along forward; once parented, the world position
            // set above stays fixed relative to the player.
            savedConstruct.transform.rotation = pRef.transform.rotation;
            if (cq)
            {
                pAudio.PlayConstructSound();
                pAudio.PlayConstructVoice(10, 12);
            }

        }
        else
        {
            pAudio.PlayError();
        }
    }
    // sets the endLagManager on our construct spawner.
    public void SetEndLagManager(EndLagManager manager)
    {
        endLagManager = manager;
    }

    public override void Update()
    {

    }
}
