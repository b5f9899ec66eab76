// Drives the game as the host does: boot at the splash, typed commands, frames of 1/60 s.
using System.IO;
using UnityEngine;

static class Play
{
    public static void Boot()
    {
        Game.Boot();
        EngineHost.Log = TextWriter.Null;
        // The same draws every run, so a test meets the same attacks and spawns.
        Random.InitState(1);
    }

    public static void Do(string line)
    {
        Program.Run(line);
    }

    public static void Wait(float seconds)
    {
        Program.Wait(seconds);
    }

    // Splash, then the main menu's Play, then the level.
    public static Player ToLevel()
    {
        Boot();
        Wait(9f);
        Do("click Play");
        Wait(3.5f);
        return Object.FindObjectOfType<Player>();
    }

    // The level with every enemy removed, so only the player acts.
    public static Player ToLevelAlone()
    {
        Player player = ToLevel();
        foreach (Enemy enemy in Object.FindObjectsOfType<Enemy>()) Object.Destroy(enemy.gameObject);
        Wait(0.1f);
        return player;
    }

    public static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }
}
