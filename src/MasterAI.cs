/*
 * Lazily created singleton that owns a shared blackboard and the player's TargetCircle, and
 * rations which agents may join it. TargetPlayer queues each asking agent in a SortedList keyed by
 * a distance score. Once the initial wait runs out, it admits agents whose queue index is at most
 * stepDepth. Update widens that window by one slot each frame while the queue is non-empty. The
 * static accessors create the instance from the resource prefab on first use.
 */
using AI;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This manages the usage of state within the MasterAI, To allow for shared state across all
/// AIs the AI blackboard should be used. As this is a singleton script, any MonoBehaviour can call
/// Static variables and functions without worrying about contaminating scope.
/// </summary>
public class MasterAI : MonoBehaviour
{
    private static MasterAI singleton;

    private struct AgentProxPair
    {
        public float value;
        public AIAgent AIAgent;
    }
    private Blackboard bb;
    private bool hasBeenSet = false;
    /// <summary>
    /// Keys are distance scores, so index order runs from lowest score to highest. Keys must be
    /// unique, which AddAgentToPairList enforces by bumping duplicates.
    /// </summary>
    private SortedList<float, AIAgent> agentProxData;

    public static readonly Color EnemyWarnHardColor = new Color(0.9607843f, 0.09411765f, 0.09411765f);
    public static readonly Color EnemyWarnLightColor = new Color(0.60784316f, 0f, 0.09803922f);
    public static readonly Color EnemyDeadFilterColor = new Color();
    public static readonly Color EnemyHurtColor = new Color(0.60784316f, 0f, 0.09803922f);
    public static readonly Color EnemyClankColor = new Color(1.5f, 1.5f, 1.5f);
    public static readonly Color EnemyStandardColor = new Color(0.8f, 0.8f, 0.8f);
    public static readonly Color KnockdownColor = new Color(0.8f, 0.30980393f, 0.9372549f);
    internal static readonly float FlopSpeed = 0.2f;
    private float waitTargetTime;
    public TargetCircle playerTarget;
    private readonly float maxWaitTargetTime = 0.2f;
    private int stepDepth;
    private bool hasDelegated;
    [Tooltip("The length of time a flash")]
    public float hurtFlashTime = 0.1f;

    /// <summary>
    /// The length of the flash which is used when an enemy is purely hurt.
    /// </summary>
    public static float HurtFlashTime
    {
        get
        {
            if (singleton == null)
            {
                CreateSingleton();
            }
            return singleton.hurtFlashTime;
        }
    }
    public static string RingString
    {
        get
        {
            return singleton.playerTarget.ToString();
        }
    }

    public static Blackboard MyBlackboard
    {
        get
        {
            if (singleton == null)
            {
                CreateSingleton();
            }

            return singleton.bb;
        }
    }

    public static readonly float KnockdownTime = 5.0f;
    public static readonly float KnockdownDistance = 10.0f;
    public static readonly float KnockdownLaunchTime = 2.0f;

    public enum TargetingState { Waiting, Finished, Failed };

    /// <summary>
    /// True once the wait has elapsed, at least one agent has been admitted, and stepDepth reaches
    /// twice the queue length. Example: with 3 queued agents, requests fail from stepDepth 6 on.
    /// </summary>
    private bool IsOverDelegating => waitTargetTime <= 0 && (stepDepth >= agentProxData.Count * 2) && agentProxData.Count > 0 && hasDelegated;
    public static float EnemyDeathHeight { get => 10; }

    /// <summary>
    /// Instantiates the master AI manager if it does not exist, this should be ran by any function which relies on MasterAI being set up as MonoBehaviourrs are not guarenteed to be oreded in execution.
    /// </summary>
    private static void CreateSingleton()
    {
        // Init runs right away rather than waiting for Start, so the singleton is usable at once.
        // Start later calls Init again and returns early through hasBeenSet.
        Instantiate<MasterAI>(Resources.Load<MasterAI>("MasterAI_Prefab")).Init();
    }
    private void Init()
    {
        if (hasBeenSet)
        {
            return;
        }
        // A second instance only logs an error, so its bb and queue stay null.
        if (singleton != null)
        {
            Debug.LogError(string.Format("Duplicate Master AI exists on {0}", this.gameObject));
            return;
        }


        hasBeenSet = true;

        singleton = this;

        bb = new Blackboard();

        hasDelegated = false;
        agentProxData = new SortedList<float, AIAgent>();

        // A Player must exist in the scene; otherwise reading gameObject here throws.
        playerTarget = new TargetCircle(FindAnyObjectByType<Player>().gameObject);
    }

    private void Start()
    {
        Init();
    }
    /// <summary>
    /// Until the wait expires, frames only count down. After that, each frame adds one queue slot
    /// to the admission window.
    /// </summary>
    private void Update()
    {
        if (agentProxData.Count > 0)
        {
            if (waitTargetTime > 0)
            {
                waitTargetTime -= Time.deltaTime;
                return;
            }
            stepDepth++;

        }
    }
    /// <summary>
    /// An agent already in its ring passes even when the ring is full, so repeated checks by a
    /// placed agent keep succeeding.
    /// </summary>
    public static bool CanTargetPlayer(AIAgent agent)
    {
        if (singleton == null)
        {
            CreateSingleton();
        }
        if (singleton.playerTarget.IsInRing(agent))
        {
            return true;
        }
        if (!singleton.playerTarget.IsRingFull(agent.RingLayer))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes a queued enemy from the admission queue. Unlike the other statics it does not create
    /// the singleton, so one must already exist.
    /// </summary>
    public static void RevokeDelegationPlacement(Enemy enemy)
    {
        if (singleton.agentProxData.ContainsValue(enemy))
        {
            singleton.agentProxData.RemoveAt(singleton.agentProxData.IndexOfValue(enemy));
        }
    }
    public static TargetingState TargetPlayer(AIAgent agent)
    {
        if (singleton == null)
        {
            CreateSingleton();
        }
        // Dequeues the agent before failing so it stops counting toward the queue length.
        if (singleton.IsOverDelegating)
        {
            if (singleton.agentProxData.ContainsValue(agent))
            {
                singleton.agentProxData.RemoveAt(singleton.agentProxData.IndexOfValue(agent));
            }
            return TargetingState.Failed;
        }
        if (!CanTargetPlayer(agent))
        {
            if (singleton.agentProxData.ContainsValue(agent))
            {
                singleton.agentProxData.RemoveAt(singleton.agentProxData.IndexOfValue(agent));
            }
            return TargetingState.Failed;
        }
        // An agent already placed in its ring finishes without being queued.
        if (!singleton.agentProxData.ContainsValue(agent))
        {
            if (singleton.playerTarget.IsInRing(agent))
            {
                return TargetingState.Finished;
            }
            singleton.AddAgentToPairList(agent);
        }
        // The agent leaves the queue even if AddAgent then fails; one that could not be queued (a
        // second key at infinity) keeps waiting.
        if (singleton.waitTargetTime <= 0 && singleton.agentProxData.ContainsValue(agent) && singleton.agentProxData.IndexOfValue(agent) <= singleton.stepDepth)
        {
            singleton.agentProxData.RemoveAt(singleton.agentProxData.IndexOfValue(agent));
            singleton.hasDelegated = true;

            if (!singleton.playerTarget.AddAgent(agent.RingLayer, agent))
            {
                return TargetingState.Failed;
            }
            return TargetingState.Finished;
        }
        // The agent keeps asking each tick until its index falls within stepDepth.
        return TargetingState.Waiting;
    }

    public static void ResetTargeting()
    {
        if (singleton == null)
        {
            CreateSingleton();
        }

        singleton.playerTarget.Clear();
    }
    public static bool StopTargeting(AIAgent agent)
    {
        if (singleton == null)
        {
            CreateSingleton();
        }
        if (!singleton.playerTarget.IsInRing(agent))
        {
            return true;
        }
        singleton.playerTarget.RemoveAgent(agent);
        return true;
    }

    /// <summary>
    /// The three weights cap the close, mid and far rings by index, and maxWeight caps the total
    /// across all rings.
    /// </summary>
    public static void LoadTargetData(int maxWeight, int closeWeight, int midWeight, int farWeight)
    {
        if (singleton == null)
        {
            CreateSingleton();
        }
        singleton.playerTarget.MaxWeight = maxWeight;
        singleton.playerTarget.SetRingMaxes(closeWeight, midWeight, farWeight);
    }
    /// <summary>
    /// The first agent into an empty queue restarts the wait timer and resets the admission window.
    /// </summary>
    private void AddAgentToPairList(AIAgent agent)
    {
        if (agentProxData.ContainsValue(agent))
        {
            return;
        }
        if (agentProxData.Count == 0)
        {
            waitTargetTime = maxWaitTargetTime;
            stepDepth = 0;
            hasDelegated = false;
        }

        // Mid, and any layer not handled below, keeps infinity and so sorts after every scored
        // agent. Close uses the plain XZ distance to the player, and Far uses how far that
        // distance is from 10, so 7 and 13 both score 3.
        float appDist = float.PositiveInfinity;
        TargetRing.RingLayer targetLayer = agent.RingLayer;
        switch (targetLayer)
        {
            case TargetRing.RingLayer.Close:
                appDist = Mathf.Clamp((agent.XZ - new Vector3(
                    playerTarget.target.transform.position.x,
                    0,
                    playerTarget.target.transform.position.z)).magnitude, 0, float.MaxValue);
                break;
            case TargetRing.RingLayer.Far:
                appDist = Mathf.Abs((agent.XZ - new Vector3(
                    playerTarget.target.transform.position.x,
                    0,
                    playerTarget.target.transform.position.z)).magnitude - 10);
                break;
        }
        // Equal scores are bumped by 1 until free, so 3, 3, 3 become 3, 4, 5. Infinity is not
        // bumped, so a second infinite key makes Add throw, which is caught below.
        while (agentProxData.ContainsKey(appDist) && !float.IsPositiveInfinity(appDist))
        {
            appDist++;
        }
        try
        {
            agentProxData.Add(appDist, agent);
        }
        catch
        {
            // The agent whose Add failed stays out of the queue, and the log shows the agent
            // already holding that key.
            Debug.LogError(string.Format("Target appDist {0}, against {1} with value {2}", appDist, agentProxData.IndexOfKey(appDist), agentProxData[appDist]));
        }
    }



}
