// The level scene "Assets/Scenes/Level1.unity", loaded additively over the master scene: ground, music,
// the player with its HUD, one enemy of each kind, the boss's arena, the debug area and the encounter area.
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using Make = Build;

public static class LevelScene
{
    public static void Build()
    {
        // The floor: its top is at y = -0.5, where the player's unit collider rests when the player stands at the origin.
        GameObject ground = Make.Obj("Ground", new Vector3(0f, -1f, 0f), null, typeof(BoxCollider), typeof(MeshRenderer));
        ground.layer = LayerMask.NameToLayer("Ground");
        ground.GetComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
        Make.Add<GroundProperties>(ground, ("SwimHeight", 1.5f));

        Make.Obj("Level1", null, typeof(Level1));
        Systems.DebugBoxes();
        PlayerRig.Create(Vector3.zero);

        // The basic enemy 4 units in front of the player, facing it; the archer, the sword and the hammer
        // enemy each at its own spot, out of sight from the start (walk there with `move`).
        Place(Enemies.Basic, new Vector3(0f, 0f, 4f), 180f);
        Place(Enemies.Archer, new Vector3(40f, 0f, -25f), -90f);
        Place(Enemies.Fast, new Vector3(-40f, 0f, 0f), 90f);
        Place(Enemies.Heavy, new Vector3(-40f, 0f, 40f), 90f);
        BossArena(new Vector3(0f, 0f, -60f));
        Systems.Build();
        Arena.Create();
    }

    // An enemy standing at its entry point, so its entry tree hands over to its main tree at once.
    static void Place(GameObject prefab, Vector3 spot, float yaw)
    {
        Enemy enemy = Object.Instantiate(prefab, spot, Quaternion.Euler(0f, yaw, 0f)).GetComponent<Enemy>();
        enemy.name = prefab.name;
        enemy.entryLocation = spot;
    }

    // The boss fight is a one-wave encounter: walking in spawns the boss above its point, it swims down
    // (its entry) and the encounter's start event calls the boss bar in (BossHUDCaller).
    static void BossArena(Vector3 centre)
    {
        GameObject arena = Make.Obj("Boss Arena", centre, null, typeof(BoxCollider), typeof(BossHUDCaller));
        BoxCollider area = arena.GetComponent<BoxCollider>();
        area.isTrigger = true;
        area.size = new Vector3(30f, 4f, 30f);
        GameObject point = Make.Obj("Boss Spawn Point", new Vector3(0f, 0f, -5f), arena);
        var start = new UnityEvent();
        start.AddListener(arena.GetComponent<BossHUDCaller>().Call);
        // With the boss beaten, the game ends: the finale's transition loads the credits.
        var end = new UnityEvent();
        end.AddListener(() => Object.FindObjectOfType<EndGameTransition>().BeginTransition());
        var wave = new EncounterWave
        {
            encounterEnemies = new List<Enemy> { Enemies.Boss.GetComponent<Enemy>() },
            playerTutorialTasks = new List<PlayerTutorialTaskControls>(),
            timedPrompts = new List<TimedPromptTaskControls>(),
        };
        Make.Add<Encounter>(arena,
            ("encounterNames", new[] { "The OverShark" }), ("waves", new[] { wave }),
            ("enemySpawnPositions", new[] { point.transform }),
            ("cutsceneObjects", new GameObject[0]), ("introEnemyTypes", new string[0]),
            ("OnEncounterStartEvents", start), ("OnEncounterEndEvents", end), ("OnPlayerDeathEvents", new UnityEvent()));
    }
}
