/*
 * Debug helper that moves the player between listed transforms with the = and − keys. Each frame
 * it first picks the listed position nearest the player, then steps forward or back from there
 * with wraparound, so each jump is counted from where the player stands.
 */
using System.Collections.Generic;
using UnityEngine;

public class TeleportDebugScript : MonoBehaviour
{
    [SerializeField] private List<Transform> positions = new List<Transform>();
    [SerializeField] private GameObject player;
    private int tracker = 0;

    // Update is called once per frame
    void Update()
    {
        UpdateTracker();

        if (Input.GetKeyDown(KeyCode.Equals))
        {
            IncrementTracker();
            TeleportPlayer();
        }

        if (Input.GetKeyDown(KeyCode.Minus))
        {
            DecrementTracker();
            TeleportPlayer();
        }
    }

    void TeleportPlayer()
    {
        // Rotation is reset to identity on every jump.
        player.transform.SetPositionAndRotation(positions[tracker].position, Quaternion.identity);
    }

    void UpdateTracker()
    {
        int closestTempTracker = tracker;
        float shortestDistance = float.MaxValue;

        for (int i = 0; i < positions.Count; i++)
        {
            float dist = Vector3.Distance(player.transform.position, positions[i].position);

            // The strict comparison keeps the earlier index on ties; an empty list leaves tracker
            // unchanged.
            if (shortestDistance > dist)
            {
                shortestDistance = dist;
                closestTempTracker = i;
            }
        }

        tracker = closestTempTracker;
    }

    /// <summary>
    /// With 3 positions, stepping forward from index 2 wraps to 0, and stepping back from 0 goes to
    /// 2.
    /// </summary>
    void IncrementTracker()
    {
        tracker++;
        if (tracker >= positions.Count)
        {
            tracker = 0;
        }
    }

    void DecrementTracker()
    {
        tracker--;
        if (tracker < 0)
        {
            tracker = positions.Count - 1;
        }
    }
}
