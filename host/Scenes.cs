// The game's scenes as the host builds them: splash, master (what persists), main menu; the level is LevelScene.
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public static class Scenes
{
    // The buttons of the open screens: name -> (button object, handler), as a scene's Button.onClick wires them.
    public static readonly Dictionary<string, (GameObject button, System.Action onClick)> Buttons =
        new Dictionary<string, (GameObject, System.Action)>();

    public static SceneGroup MenuGroup, LevelGroup;

    public static void Register()
    {
        Buttons.Clear();
        MenuGroup = Group("Menu Group", Game.MainMenuScene);
        LevelGroup = Group("Level Group", Game.LevelScene);
        EngineHost.RegisterScene(Game.SplashScene, BuildSplash);
        EngineHost.RegisterScene(Game.MasterScene, BuildMaster);
        EngineHost.RegisterScene(Game.MainMenuScene, BuildMainMenu);
        EngineHost.RegisterScene(Game.LevelScene, LevelScene.Build);
    }

    static SceneGroup Group(string name, params string[] scenePaths)
    {
        return Build.Asset(() =>
        {
            var group = new SceneGroup { name = name };
            group.scenePaths.AddRange(scenePaths);
            return group;
        });
    }

    public static GameObject Button(string name, GameObject parent, System.Action onClick)
    {
        GameObject button = Build.Ui(name, parent, typeof(Image));
        Build.Text("Text", button, name);
        Buttons[name] = (button, onClick);
        return button;
    }

    static void BuildSplash()
    {
        GameObject logo = Build.Obj("Logo", null, typeof(SpriteRenderer));
        GameObject canvas = Build.Ui("Canvas", null);
        GameObject prompt = Build.Ui("Controller Prompt", canvas, typeof(CanvasGroup));
        Build.Text("Prompt Text", prompt, "Press any button");
        Build.Add<SplashScreen>(Build.Obj("Splash Screen"),
            ("menu", MenuGroup), ("logo", logo.GetComponent<SpriteRenderer>()),
            ("controllerPrompt", prompt.GetComponent<CanvasGroup>()));
    }

    static void BuildMaster()
    {
        Build.Obj("EventSystem", null, typeof(EventSystem));
        Build.Obj("HitstopManager", null, typeof(HitstopManager));

        // The main camera and the virtual camera that drives it, side by side under one parent.
        GameObject rig = Build.Obj("Camera Rig", new Vector3(0f, 12f, -10f));
        rig.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
        GameObject cam = Build.Obj("Main Camera", rig, typeof(Camera));
        cam.tag = "MainCamera";
        Build.Obj("Virtual Camera", rig, typeof(CinemachineVirtualCamera), typeof(CinemachineImpulseSource),
            typeof(CinemachineIndependentImpulseListener), typeof(CameraEffects));

        Build.Add<ScreenEffectController>(Build.Obj("Screen Effects"),
            ("screenWaveLength", 1f),
            ("_screenWave", Build.Asset(() => new ScriptableRendererFeature { name = "Screen Wave" })),
            ("swMaterial", Build.Material("Screen Wave")),
            ("_damageVignette", Build.Asset(() => new ScriptableRendererFeature { name = "Damage Vignette" })),
            ("damageMaterial", Build.Material("Damage Vignette")));

        BuildMenus();
    }

    // The menus live under the kept-alive PauseSystem root: its first child holds PauseSystem.
    static void BuildMenus()
    {
        GameObject root = Build.Ui("Menus", null);
        GameObject holder = Build.Ui("PauseSystem", root);
        PauseSystem pause = holder.AddComponent<PauseSystem>();

        GameObject mainMenu = Build.Ui("Main Menu", holder);
        MainMenuController menu = Build.Add<MainMenuController>(mainMenu, ("startGroup", LevelGroup));
        GameObject play = Button("Play", mainMenu, menu.PlayGame);
        Systems.UiSounds(play);
        Button("Quit", mainMenu, menu.QuitGame);

        GameObject pauseMenu = Build.Ui("Pause Menu", holder);
        GameObject resume = Button("Resume", pauseMenu, pause.ResumeGame);
        Button("Main Menu", pauseMenu, pause.ReturnMainMenu);
        Button("Quit Game", pauseMenu, pause.QuitGame);

        GameObject settings = Build.Ui("Settings Menu", holder);
        GameObject howToPlay = Build.Ui("How To Play", holder);
        howToPlay.SetActive(false);
        GameObject whiteout = Build.Image("Whiteout", holder).gameObject;
        whiteout.GetComponent<Image>().color = Color.clear;

        pause.settingsMenu = settings;
        pause.dontDestory = root;
        pause.pauseMenu = pauseMenu;
        pause.mainMenu = mainMenu;
        pause.howToPlayMenu = howToPlay;
        pause.whiteout = whiteout;
        pause.mainMenuOptionFirst = play;
        pause.pauseOptionFirst = resume;
        pause.settingsOptionFirst = settings;
        Build.Set(pause, "startSceneGroup", MenuGroup);
    }

    static void BuildMainMenu()
    {
        GameObject player = Build.Obj("Main Menu Player", Vector3.zero, null, typeof(MainMenuPlayer));
        Swarm.Add(player, 12);
        GameObject music = Build.Obj("Main Menu Music", null, typeof(AudioSource), typeof(MainMenuMusicController));
        AudioSource source = music.GetComponent<AudioSource>();
        source.clip = Build.Clip("Main Menu Theme", 120f);
        source.loop = true;
    }
}
