/*
 * Slows game time while hit stops are active, using the heaviest registered weight. timeScale
 * becomes 1 minus that weight and fixedDeltaTime scales 0.02 by it, so weight 0.8 gives 0.2 and
 * 0.004.
 */
using ActionSystem;
using System.Collections.Generic;
using UnityEngine;

public class HitstopManager : MonoBehaviour
{
    public static HitstopManager instance;

    private HashSet<HitStop> hitStops;
    private float highestHitstop;

    private void Awake()
    {
        hitStops = new HashSet<HitStop>();
        instance = this;
    }

    public void AddHitstop(HitStop hitStopAction)
    {
        hitStops.Add(hitStopAction);
        // A lighter hit stop is only recorded; it takes effect later if heavier ones are removed.
        if(hitStopAction.hitstopWeight > highestHitstop)
        {
            Time.timeScale = 1f - hitStopAction.hitstopWeight;
            Time.fixedDeltaTime = Time.timeScale * 0.02f;
            
            highestHitstop = hitStopAction.hitstopWeight;
        }
    }

    public void RemoveHitstop(HitStop hitStopAction)
    {
        hitStops.Remove(hitStopAction);
        // Recomputes only when the heaviest weight may have left; an empty set yields timeScale 1.
        if (hitStopAction.hitstopWeight == highestHitstop || hitStops.Count == 0)
        {
            UpdateHitstop();
        }
    }

    private void UpdateHitstop()
    {
        float highestValue = 0;
        foreach(HitStop action in hitStops)
        {
            if (action.hitstopWeight > highestValue)
            {
                highestValue = action.hitstopWeight;
            }
        }

        highestHitstop = highestValue;
        Time.timeScale = 1f - highestHitstop;
        Time.fixedDeltaTime = Time.timeScale * 0.02f;
    }
}
