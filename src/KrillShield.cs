/*
 * Krill construct that finds the player at start and destroys itself after a fixed 30-second
 * lifetime, counted down each frame.
 */
using AI.Flocking;
using UnityEngine;

public class KrillShield: KrillConstruct
{
    Player pRef;
    void Start()
    {
        backupTimer = 30f;
        pRef = FindAnyObjectByType<Player>();
    }

    void Update()
    {
        backupTimer -= Time.deltaTime;

        if (backupTimer <= 0)
        {
            Destroy(gameObject);
        }
    }
    private void OnTriggerEnter(Collider coll)
    {
    }
}
