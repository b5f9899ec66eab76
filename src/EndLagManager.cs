using System.Collections.Generic;
using UnityEngine;
using static PlayerController;


public class EndLagManager : MonoBehaviour
{
    private bool isInEndLag = false;
    private float endLagTimer = 0f;
    private PlayerController playerController;
    private Dictionary<string, float> constructEndLagDurations = new Dictionary<string, float>();

    // starts the end lag period for one of our constructs
    public void StartEndLag(float endLagDuration)
    {
        isInEndLag = true;
        // A new start overwrites any remaining time and does not add to it.
        endLagTimer = endLagDuration;
    }

    private void Start()
    {
        playerController = PlayerController.Instance;
    }

    // Update is called once per frame
    void Update()
    {
        if (isInEndLag)
        {
            endLagTimer -= Time.deltaTime;
            if (endLagTimer <= 0)
            {
                isInEndLag = false;
                endLagTimer = 0;
            }
        }
    }

    // returns true if we're in end-lag, false otherwise
    public bool IsInEndLag()
    {
        return isInEndLag;
    }

    // sets the end lag duration for a specific construct
    public void SetConstructEndLagDuration(string constructAction, float duration)
    {
        if (constructEndLagDurations.ContainsKey(constructAction))
        {
            constructEndLagDurations[constructAction] = duration;
        }
        else
        {
            // Setting a duration again replaces the old one.
            constructEndLagDurations.Add(constructAction, duration);
        }
    }
    // gets the end lag duration for the construct
    public float GetConstructEndLagDuration(string constructAction)
    {
        if (constructEndLagDurations.TryGetValue(constructAction, out float duration))
        {
            return duration;
        }
        // Unknown actions have no end lag.
        return 0f;
    }
}
