// The krill swarm: a BoidManager child (child 0 of its owner) spawning boids from a plain boid prefab.
using AI.Flocking;
using UnityEngine;

public static class Swarm
{
    static GameObject boidPrefab;

    public static BoidManager Add(GameObject owner, int size)
    {
        if (boidPrefab == null || !boidPrefab)
        {
            boidPrefab = Build.Asset(() => Build.Obj("Boid", null, typeof(Boid)));
        }
        GameObject holder = Build.Obj("Swarm", owner);
        return Build.Add<BoidManager>(holder,
            ("Boid", boidPrefab), ("SwarmSize", size), ("UseCompute", false),
            ("FOVAngle", 120f), ("CohesionDistance", 3f), ("SeparationDistance", 1f),
            ("SpawnRadius", 2f), ("ArrivalRadius", 1f), ("MaxForce", 5f), ("MaxSpeed", 8f), ("Mass", 1f),
            ("CircleRadius", 1f), ("CircleDistance", 2f), ("HorizontalStrength", 1f), ("HorizontalRange", 30),
            ("VerticalStrength", 1f), ("VerticalRange", 10));
    }
}
