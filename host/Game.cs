// The game's project settings, assets and scenes as the host registers them, and its first scene.
using UnityEngine;

public static class Game
{
    public const string SplashScene = "Assets/Scenes/SplashScene.unity";
    public const string MasterScene = "Assets/Scenes/MasterScene.unity";
    public const string MainMenuScene = "Assets/Scenes/MainMenuScene.unity";
    public const string LevelScene = "Assets/Scenes/Level1.unity";

    // The project's layer table (Enemy 7 and EnemyHit 11 are the pair Enemy.cs names by number).
    public static void RegisterLayers()
    {
        EngineHost.SetLayer("Default", 0);
        EngineHost.SetLayer("TransparentFX", 1);
        EngineHost.SetLayer("Ignore Raycast", 2);
        EngineHost.SetLayer("Water", 4);
        EngineHost.SetLayer("UI", 5);
        EngineHost.SetLayer("Player", 6);
        EngineHost.SetLayer("Enemy", 7);
        EngineHost.SetLayer("PlayerHit", 8);
        EngineHost.SetLayer("Ground", 9);
        EngineHost.SetLayer("EnemyHit", 11);
        // The project's collision matrix: a side's own hit boxes pass through it.
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("PlayerHit"));
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Enemy"), LayerMask.NameToLayer("EnemyHit"));
    }

    // A fresh world with everything registered and the splash scene loaded.
    public static void Boot()
    {
        EngineHost.Reset();
        RegisterLayers();
        Prefabs.Register();
        Scenes.Register();
        EngineHost.LoadScene(SplashScene);
    }
}
