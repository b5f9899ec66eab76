// Drives the game as the host does: boot at the splash, typed commands, frames of 1/60 s.
using System.IO;
using UnityEngine;

static class Play
{
    public static void Boot()
    {
        Game.Boot();
        EngineHost.Log = TextWriter.Null;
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

    public static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }
}
