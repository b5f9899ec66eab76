// The game's scenes as the host builds them: splash, master (what persists), main menu; the level is LevelScene, the credits Credits.
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// Builds each scene's objects in code when the host loads that scene. It also keeps the
/// name-to-handler map that the host's click and slide commands look up.
/// </summary>
public static class Scenes
{
    // The buttons of the open screens: name -> (button object, handler), as a scene's Button.onClick wires them.
    public static readonly Dictionary<string, (GameObject button, System.Action onClick)> Buttons =
        new Dictionary<string, (GameObject, System.Action)>();

    /// <summary>
    /// The scene groups made in Register. The splash, the menus and the finale receive them as
    /// fields, so Register must run before any scene is built.
    /// </summary>
    public static SceneGroup MenuGroup, LevelGroup, CreditsGroup;

    /// <summary>
    /// Clears the button map first, so buttons wired before a second Register are forgotten. The
    /// groups are made before the builders are registered because the builders read them.
    /// </summary>
    public static void Register()
    {
        Buttons.Clear();
        MenuGroup = Group("Menu Group", Game.MainMenuScene);
        LevelGroup = Group("Level Group", Game.LevelScene);
        CreditsGroup = Group("Credits Group", Credits.Scene);
        EngineHost.RegisterScene(Game.SplashScene, BuildSplash);
        EngineHost.RegisterScene(Game.MasterScene, BuildMaster);
        EngineHost.RegisterScene(Game.MainMenuScene, BuildMainMenu);
        EngineHost.RegisterScene(Game.LevelScene, LevelScene.Build);
        EngineHost.RegisterScene(Credits.Scene, Credits.Build);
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

    /// <summary>
    /// Makes a UI object with an Image and a child Text showing text, or the name when text is
    /// null. The name is also the key for the host's click, so Pause Settings is clicked by that
    /// name but shows Settings.
    /// </summary>
    public static GameObject Button(string name, GameObject parent, System.Action onClick, string text = null)
    {
        GameObject button = Build.Ui(name, parent, typeof(Image));
        Build.Text("Text", button, text ?? name);
        Wire(name, button, onClick);
        return button;
    }

    // A master scene loaded again brings a copy of the menus that destroys itself: the kept menus stay wired.
    static void Wire(string name, GameObject control, System.Action onClick)
    {
        // The first live control under a name keeps it. A later control with the same name is
        // wired only once the kept object is destroyed.
        if (!Buttons.TryGetValue(name, out var kept) || !kept.button) Buttons[name] = (control, onClick);
    }

    static void BuildSplash()
    {
        GameObject logo = Build.Obj("Logo", null, typeof(SpriteRenderer));
        GameObject canvas = Build.Ui("Canvas", null);
        GameObject prompt = Build.Ui("Controller Prompt", canvas, typeof(CanvasGroup));
        // The prompt starts fully transparent; its CanvasGroup is passed to SplashScreen as
        // controllerPrompt.
        prompt.GetComponent<CanvasGroup>().alpha = 0f;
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
        // The tag lets Camera.main find this camera.
        cam.tag = "MainCamera";
        GameObject vcam = Build.Obj("Virtual Camera", rig, typeof(CinemachineVirtualCamera), typeof(CinemachineImpulseSource),
            typeof(CinemachineIndependentImpulseListener), typeof(CameraEffects));
        // The lens starts at the normal field of view CameraAddTarget frames from.
        vcam.GetComponent<CinemachineVirtualCamera>().m_Lens.FieldOfView = 53f;

        // The two renderer features are assets, and Show reads them back through the field names
        // _screenWave and _damageVignette.
        Build.Add<ScreenEffectController>(Build.Obj("Screen Effects"),
            ("screenWaveLength", 1f),
            ("_screenWave", Build.Asset(() => new ScriptableRendererFeature { name = "Screen Wave" })),
            ("swMaterial", Build.Material("Screen Wave")),
            ("_damageVignette", Build.Asset(() => new ScriptableRendererFeature { name = "Damage Vignette" })),
            ("damageMaterial", Build.Material("Damage Vignette")));

        // The menus are built before the finale, and the finale takes the virtual camera found
        // under the rig.
        BuildMenus();
        BuildFinale(rig.GetComponentInChildren<CinemachineVirtualCamera>());
    }

    // The finale: the boss's death starts FinalSceneShow (zoom in, zoom out, white fade); EndGameTransition.BeginTransition then loads the credits.
    static void BuildFinale(CinemachineVirtualCamera cam)
    {
        // The white overlay starts transparent, at alpha 0.
        Image white = Build.Image("Finale White", Build.Ui("Finale Canvas", null));
        white.color = new Color(1f, 1f, 1f, 0f);
        GameObject finale = Build.Obj("Finale");
        // The zoom values 30 and 60 lie on either side of the 53 the lens starts at.
        Build.Add<FinalSceneShow>(finale, ("cam", cam), ("zoomIn", 30f), ("zoomOut", 60f), ("whiteBG", white));
        // EndGameTransition shares the Finale object and gets timeToTransition 8 and the credits
        // group.
        Build.Add<EndGameTransition>(finale, ("timeToTransition", 8f), ("creditsSceneGroup", CreditsGroup));
    }

    // The menus live under the kept-alive PauseSystem root "Canvas" (CreditsController finds it by name): its first child holds PauseSystem.
    static void BuildMenus()
    {
        GameObject root = Build.Ui("Canvas", null);
        GameObject holder = Build.Ui("PauseSystem", root);
        PauseSystem pause = holder.AddComponent<PauseSystem>();

        GameObject mainMenu = Build.Ui("Main Menu", holder);
        // Play starts the level group. It is the only button here that also gets the UI sounds.
        MainMenuController menu = Build.Add<MainMenuController>(mainMenu, ("startGroup", LevelGroup));
        GameObject play = Button("Play", mainMenu, menu.PlayGame);
        Systems.UiSounds(play);
        Button("Settings", mainMenu, pause.SettingsButtonClicked);
        Button("How To Play", mainMenu, pause.SetHowToPlayButton);
        Button("Credits", mainMenu, pause.CreditsButton);
        // The main menu's confirmation uses the plain keys Yes and No, and the pause one uses
        // Pause Yes and Pause No, so both stay wired under different keys.
        var (mainCoda, mainNo) = Confirmation("Confirmation Quit", "", "Quit", mainMenu, pause, menu.QuitGame);

        GameObject pauseMenu = Build.Ui("Pause Menu", holder);
        GameObject resume = Button("Resume", pauseMenu, pause.ResumeGame);
        Button("Pause Settings", pauseMenu, pause.SettingsButtonClicked, "Settings");
        Button("Pause How To Play", pauseMenu, pause.SetHowToPlayButton, "How To Play");
        Button("Main Menu", pauseMenu, pause.ReturnMainMenu);
        var (pauseCoda, pauseNo) = Confirmation("Pause Confirmation Quit", "Pause ", "Quit Game", pauseMenu, pause, pause.QuitGame);

        GameObject howToPlay = Build.Ui("How To Play Menu", holder);
        // Each of the nine prompts sets three fields by name. For example, dodge fills dodgeImage,
        // dodgeKeyboard and dodgeController.
        foreach (string k in new[] { "attack", "overkrill", "dodge", "move", "taunt", "swap", "LB", "Y", "B" })
        {
            Build.Set(pause, k + "Image", Build.Image(k + " Prompt", howToPlay));
            Build.Set(pause, k + "Keyboard", Build.Sprite(k + " Key"));
            Build.Set(pause, k + "Controller", Build.Sprite(k + " Button"));
        }
        GameObject controlsBack = Button("Controls Back", howToPlay, pause.BackControlsClicked, "Back");
        // The how-to-play menu starts hidden; each confirmation panel hides itself inside
        // Confirmation.
        howToPlay.SetActive(false);

        GameObject settings = Build.Ui("Settings Menu", holder);
        GameObject settingsFirst = Settings(settings, pause);
        GameObject whiteout = Build.Image("Whiteout", holder).gameObject;
        // The whiteout starts fully clear.
        whiteout.GetComponent<Image>().color = Color.clear;
        Image creditsWhite = Build.Image("Credits Whiteout", holder);
        creditsWhite.color = new Color(1f, 1f, 1f, 0f);

        // Public fields are assigned directly; the fields below that are set by name go through
        // Build.Set.
        pause.settingsMenu = settings;
        pause.dontDestory = root;
        pause.pauseMenu = pauseMenu;
        pause.mainMenu = mainMenu;
        pause.howToPlayMenu = howToPlay;
        pause.whiteout = whiteout;
        // The first selections are Play, Resume and Res Left, which Settings returns.
        pause.mainMenuOptionFirst = play;
        pause.pauseOptionFirst = resume;
        pause.settingsOptionFirst = settingsFirst;
        pause.mainMenuCODA = mainCoda;
        pause.pauseMenuCODA = pauseCoda;
        Build.Set(pause, "startSceneGroup", MenuGroup);
        Build.Set(pause, "creditsSceneGroup", CreditsGroup);
        Build.Set(pause, "controlsFirst", controlsBack);
        Build.Set(pause, "codaMainFirst", mainNo);
        Build.Set(pause, "codaPauseFirst", pauseNo);
        // CreditsWhiteOut gets the pause system and its white image, and is stored back into
        // PauseSystem as cwo.
        Build.Set(pause, "cwo", Build.Add<CreditsWhiteOut>(creditsWhite.gameObject, ("pause", pause), ("image", creditsWhite)));
    }

    // A quit confirmation over its menu: the opener shows it with "No" selected; "No" does what `back` does there.
    static (GameObject, GameObject) Confirmation(string name, string prefix, string opener, GameObject menu, PauseSystem pause, System.Action yes)
    {
        // The panel is made under its menu and hidden at once. The opener shows it, selects No and
        // marks the confirmation open, and No undoes all three.
        GameObject coda = Build.Ui(name, menu);
        Button(prefix + "Yes", coda, yes, "Yes");
        GameObject no = Button(prefix + "No", coda, () =>
        {
            pause.NoButtonClicked();
            coda.SetActive(false);
            pause.SetConfirmOpened(false);
        }, "No");
        coda.SetActive(false);
        // opener is only the key: the pause menu's opener is clicked as Quit Game, but it always
        // shows Quit.
        Button(opener, menu, () =>
        {
            coda.SetActive(true);
            EventSystem.current.SetSelectedGameObject(no);
            pause.SetConfirmOpened(true);
        }, "Quit");
        // Returns the panel and its No button, which BuildMenus stores as the confirmation and its
        // first selection.
        return (coda, no);
    }

    // The settings: resolution steps and apply, the three volume sliders with their 0-100 texts; Back saves the audio settings.
    static GameObject Settings(GameObject settings, PauseSystem pause)
    {
        // Four resolutions, from 1280x720 to 2560x1440, are passed as one array; the label and
        // toggles are made under the settings object.
        SettingsMenu menu = Build.Add<SettingsMenu>(settings,
            ("resolutions", new[] { Res(1280, 720), Res(1600, 900), Res(1920, 1080), Res(2560, 1440) }),
            ("screenToggle", Build.Ui("Fullscreen", settings, typeof(Toggle)).GetComponent<Toggle>()),
            ("vsyncToggle", Build.Ui("VSync", settings, typeof(Toggle)).GetComponent<Toggle>()),
            ("resolutionLabel", Build.Text("Resolution", settings)), ("audioMixer", Prefabs.Mixer));
        // Res Left is returned as the settings menu's first selection.
        GameObject first = Button("Res Left", settings, menu.ResLButton, "<");
        Button("Res Right", settings, menu.ResRButton, ">");
        Button("Apply", settings, menu.ApplyChanges);
        Volume(menu, "Master", menu.SetMasterVolume);
        Volume(menu, "Music", menu.SetMusicVolume);
        Volume(menu, "SFX", menu.SetSFXVolume);
        Button("Settings Back", settings, () =>
        {
            // The audio settings are saved before BackButtonClicked runs.
            menu.SaveAudioSettings();
            pause.BackButtonClicked();
        }, "Back");
        return first;
    }

    static ScreenResolution Res(int width, int height)
    {
        return new ScreenResolution { horizontal = width, vertical = height };
    }

    // A volume slider and its text; the host's `slide` sets it and calls its handler, as Slider.onValueChanged does.
    static void Volume(SettingsMenu menu, string name, System.Action onChange)
    {
        GameObject slider = Build.Ui(name, menu.gameObject, typeof(Slider));
        // Field names come from the lowercased name: Master sets masterSlider and masterValue, and
        // the value text is a child of the slider.
        Build.Set(menu, name.ToLower() + "Slider", slider.GetComponent<Slider>());
        Build.Set(menu, name.ToLower() + "Value", Build.Text(name + " Value", slider));
        // Wired under the plain name, so slide Master 80 reaches this slider.
        Wire(name, slider, onChange);
    }

    static void BuildMainMenu()
    {
        GameObject player = Build.Obj("Main Menu Player", Vector3.zero, null, typeof(MainMenuPlayer));
        PlayerRig.Swarm(Build.Obj("Swarm", player), null, 12);
        GameObject music = Build.Obj("Main Menu Music", null, typeof(AudioSource), typeof(MainMenuMusicController));
        AudioSource source = music.GetComponent<AudioSource>();
        source.clip = Build.Clip("Main Menu Theme", 120f);
        // The theme's source loops its clip.
        source.loop = true;
    }
}
