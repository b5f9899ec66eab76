using AI;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles the data structure which is used for allowing AIs to back off and only have some
/// fixed amount act against the player.
/// </summary>
[System.Serializable]
public class TargetCircle
{
    /// <summary>
    /// One ring per RingLayer except Count, indexed by the enum value.
    /// </summary>
    [SerializeField]
    private List<TargetRing> ringList;
    private int weight;
    /// <summary>
    /// Caps the total weight across all rings.
    /// </summary>
    public int MaxWeight { get => maxWeight; set => maxWeight = value; }
    public int Weight { get => weight; }
    [SerializeField]
    private int maxWeight = 1;
    public GameObject target;

    public TargetCircle(GameObject target)
    {
        this.target = target;
        ringList = new List<TargetRing>();
        for (int i = 0; i < (int)TargetRing.RingLayer.Count; i++)
        {
            ringList.Add(new TargetRing());
            // Default to just 1 per ring total
            ringList[i].SetMaxWeight(1);
        }
    }
    /// <summary>
    /// Adds an agent to be a target of this target circle
    /// </summary>
    /// <param name="ringLayer"></param>
    /// <param name="agent"></param>
    /// <returns>if the agent was added correctly</returns>
    public bool AddAgent(TargetRing.RingLayer ringLayer, AIAgent agent)
    {

        // Accepts only if the ring is not full, the ring weight plus the agent's stays within its
        // cap, and the circle total is below MaxWeight.
        TargetRing targetRing = ringList[(int)ringLayer];

        if (IsRingFull(ringLayer))
        {
            return false;
        }
        if (targetRing.weight + agent.Weight > targetRing.maxWeight)
        {
            return false;
        }

        targetRing.Add(agent);

        ((Enemy)agent).onHitAction += RemoveAgent;
        weight += agent.Weight;
        return true;
    }

    /// <summary>
    /// Assumes the agent is in its ring; otherwise the totals go wrong.
    /// </summary>
    public void RemoveAgent(AIAgent agent)
    {
        weight -= agent.Weight;
        ringList[(int)agent.RingLayer].Remove(agent);
        ((Enemy)agent).onHitAction -= RemoveAgent;
    }

    /// <summary>
    /// Full when the ring or the whole circle has hit its cap.
    /// </summary>
    public bool IsRingFull(TargetRing.RingLayer ring)
    {
        if (ringList[(int)ring].IsFull || MaxWeight <= weight)
        {
            return true;
        }
        return false;
    }

    internal bool IsInRing(AIAgent agent)
    {
        var enemy = (Enemy)agent;
        return ringList[(int)agent.RingLayer].Contains(agent);
    }

    /// <summary>
    /// Order follows RingLayer: Close, Mid, Far.
    /// </summary>
    internal void SetRingMaxes(int closeWeight, int midWeight, int farWeight)
    {
        ringList[0].maxWeight = closeWeight;
        ringList[1].maxWeight = midWeight;
        ringList[2].maxWeight = farWeight;
    }

    /// <summary>
    /// Empties rings and takes the hit handlers off the removed enemies.
    /// </summary>
    public void Clear()
    {
        weight = 0;
        for (int i = 0; i < ringList.Count; i++)
        {
            foreach (AIAgent agent in ringList[i].agents)
                ((Enemy)agent).onHitAction -= RemoveAgent;
            ringList[i].Clear();
        }
    }

    public override string ToString()
    {
        string str = "Target Circle: ";

        int i = 0;
        foreach (TargetRing ring in ringList)
        {
            str += ((TargetRing.RingLayer)i).ToString() + ": (" + ring.ToString() + string.Format(") Max Weight {0} ", ring.maxWeight);
            str += ",";
            i++;
        }
        return str;
    }
}



/// <summary>
/// Handles the individual closeness instances of the target circle.
/// </summary>
[System.Serializable]
public class TargetRing
{
    /// <summary>
    /// Count is only the number of layers, not a usable ring.
    /// </summary>
    public enum RingLayer { Close, Mid, Far, Count }
    public int weight;
    /// <summary>
    /// does not indicate a count, only weights.
    /// </summary>
    public int maxWeight;

    /// <summary>
    /// Caps weight, not agent count: one weight 3 agent fills a cap of 3.
    /// </summary>
    public bool IsFull => weight >= maxWeight;
    // A list of all the agents included in this ring.
    public List<AIAgent> agents;
    public TargetRing()
    {
        agents = new List<AIAgent>();
    }

    public void SetMaxWeight(int w)
    {
        maxWeight = w;
    }

    internal void Add(AIAgent agent)
    {
        agents.Add(agent);
        weight += agent.Weight;
    }

    public void Remove(AIAgent agent)
    {
        agents.Remove(agent);
        weight -= agent.Weight;
    }

    public bool Contains(AIAgent agent)
    {
        return agents.Contains(agent);
    }

    /// <summary>
    /// Weight is read before removal because RemoveAt shifts the list.
    /// </summary>
    internal void RemoveAt(int v)
    {
        weight -= agents[v].Weight;
        agents.RemoveAt(v);
    }

    internal void Clear()
    {
        agents.Clear();
        weight = 0;
    }

    public override string ToString()
    {
        string str = "";
        foreach (AIAgent item in agents)
        {
            str += item.ToString() + string.Format(" ({0}),", weight);
        }
        return str;
    }
}
