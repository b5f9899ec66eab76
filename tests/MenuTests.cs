/*
 * Runs the game end to end through Play's typed commands and timed waits, covering the splash,
 * main menu, pause, settings, credits, finale and HUD. Results are read from scene load state,
 * object alpha and text, Time.timeScale and PlayerController's active mode. Each test builds its
 * own start with Play.Boot, Menu or Level, so its timings count from that boot. Every test asserts
 * that EngineHost.Errors is empty, so an error logged anywhere along the way fails it.
 */
using System.IO;
using AI.Boids;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using static PlayerController;

public class MenuTests
{
    static bool Loaded(string scene)
    {
        return SceneManager.GetSceneByName(scene).isLoaded;
    }

    /// <summary>
    /// GameObject.Find only finds active objects, so Assert.Null on Obj means the object is
    /// inactive or gone, and Alpha and Text throw on such a name because they read a component from
    /// null.
    /// </summary>
    static GameObject Obj(string name)
    {
        return GameObject.Find(name);
    }

    static float Alpha(string image)
    {
        return Obj(image).GetComponent<Image>().color.a;
    }

    static string Text(string name)
    {
        return Obj(name).GetComponent<TMP_Text>().text;
    }

    static ControlType Control
    {
        get { return PlayerController.Instance.ActiveControl; }
    }

    // The level once AdjustGameHUD's hold on pause and back is over.
    static Player Level()
    {
        Player player = Play.ToLevel();
        Play.Wait(0.1f);
        return player;
    }

    /// <summary>
    /// Nine seconds is past the splash: the splash test finds the main menu loaded 8.2 s after boot
    /// (2 + 3.2 + 3 s).
    /// </summary>
    static void Menu()
    {
        Play.Boot();
        Play.Wait(9f);
    }

    [Fact]
    public void SplashFadesLogoThenPromptThenLoadsTheMenu()
    {
        Play.Boot();
        Play.Wait(2f);
        // At 2 s the logo is fully shown and the prompt not yet; at 5.2 s they have swapped while
        // SplashScene is still loaded; by 8.2 s MasterScene and MainMenuScene are in.
        Assert.Equal(1f, Obj("Logo").GetComponent<SpriteRenderer>().color.a, 2);
        Assert.Equal(0f, Obj("Controller Prompt").GetComponent<CanvasGroup>().alpha, 2);
        Play.Wait(3.2f);
        Assert.Equal(0f, Obj("Logo").GetComponent<SpriteRenderer>().color.a, 2);
        Assert.Equal(1f, Obj("Controller Prompt").GetComponent<CanvasGroup>().alpha, 2);
        Assert.True(Loaded("SplashScene"));
        Play.Wait(3f);
        Assert.True(Loaded("MasterScene") && Loaded("MainMenuScene"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AnyButtonSkipsTheLogoThenThePrompt()
    {
        Play.Boot();
        Play.Wait(0.5f);
        Play.Do("key Space");
        // Checked with no wait after the key, so the logo skip takes effect at once; the prompt
        // then fades in, and attack moves on to the menu.
        Assert.Equal(0f, Obj("Logo").GetComponent<SpriteRenderer>().color.a);
        Play.Wait(0.5f);
        Assert.True(Obj("Controller Prompt").GetComponent<CanvasGroup>().alpha > 0.3f);
        Play.Do("attack");
        Play.Wait(0.1f);
        Assert.True(Loaded("MainMenuScene"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void PlayWhitesOutLoadsTheGameAndFadesBackOnceTheMenuTakesInput()
    {
        Play.Boot();
        Play.Wait(8.1f);
        Play.Do("click Play");
        // At 8.1 s after boot the first click leaves the Main Menu up; the click 0.5 s later is
        // the one followed by the whiteout.
        Assert.True(Obj("Main Menu").activeSelf);
        Play.Wait(0.5f);
        Play.Do("click Play");
        Play.Wait(1f);
        Assert.True(Alpha("Whiteout") > 0.6f);
        Play.Wait(1.1f);
        // 2.1 s after that click Level1 is in, the menu scene is gone and the Solo map is active;
        // one more second clears the whiteout.
        Assert.True(Loaded("Level1") && !Loaded("MainMenuScene"));
        Assert.Equal(ControlType.Solo, Control);
        Play.Wait(1f);
        Assert.True(Alpha("Whiteout") < 0.01f);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void MainMenuQuitAsksThenQuits()
    {
        Menu();
        Play.Do("click Quit");
        Assert.True(Obj("Confirmation Quit").activeInHierarchy);
        Play.Do("click No");
        // No removes the confirmation without asking to quit; only Yes sets QuitRequested.
        Assert.Null(Obj("Confirmation Quit"));
        Assert.False(EngineHost.QuitRequested);
        Play.Do("click Quit");
        Play.Do("click Yes");
        Assert.True(EngineHost.QuitRequested);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void PauseStopsTheGameAndPauseResumeOrFocusToggleIt()
    {
        Level();
        Play.Do("pause");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(ControlType.Menu, Control);
        Assert.True(Obj("Pause Menu").activeSelf);
        Assert.Null(Obj("Player HUD"));
        Play.Do("pause");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(ControlType.Solo, Control);
        Assert.Null(Obj("Pause Menu"));
        Assert.NotNull(Obj("Player HUD"));
        Play.Do("mode_swap");
        // Losing focus pauses like the pause action; the later Resume brings back Swarm, the mode
        // active before the pause, not Solo.
        Play.Do("focus off");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Obj("Pause Menu").activeSelf);
        Play.Do("focus on");
        Play.Do("click Resume");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(ControlType.Swarm, Control);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void BackClosesSettingsHowToPlayConfirmationThenPause()
    {
        Level();
        Play.Do("pause");
        Play.Do("click Pause Settings");
        Assert.Null(Obj("Pause Menu"));
        Play.Do("back");
        Assert.Null(Obj("Settings Menu"));
        Play.Do("click Pause How To Play");
        // How To Play shows the attack prompt with the sprite named for that action's key.
        Assert.Equal("attack Key", Obj("attack Prompt").GetComponent<Image>().sprite.name);
        Play.Do("back");
        Assert.Null(Obj("How To Play Menu"));
        Play.Do("click Quit Game");
        Assert.NotNull(Obj("Pause Confirmation Quit"));
        // Back on the confirmation resumes the game, as its No does.
        Play.Do("back");
        Assert.Null(Obj("Pause Menu"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(ControlType.Solo, Control);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void NoOnThePauseQuitConfirmationResumesTheGame()
    {
        Level();
        Play.Do("pause");
        Play.Do("click Quit Game");
        Play.Do("click Pause No");
        Assert.Null(Obj("Pause Menu"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(ControlType.Solo, Control);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void PauseMenuReturnsToTheMainMenuAndQuitsAfterItsConfirmation()
    {
        Level();
        Play.Do("pause");
        Play.Do("click Main Menu");
        Play.Wait(0.1f);
        Assert.True(Loaded("MainMenuScene") && !Loaded("Level1"));
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Obj("Main Menu").activeSelf);
        Play.Wait(0.5f);
        Play.Do("click Play");
        Play.Wait(3.6f);
        Play.Do("pause");
        Play.Do("click Quit Game");
        Play.Do("click Pause Yes");
        Assert.True(EngineHost.QuitRequested);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void SettingsStepResolutionApplyItAndSetVolumes()
    {
        Menu();
        Play.Do("click Settings");
        Assert.Equal(ControlType.Menu, Control);
        Assert.Equal("1920 x 1080", Text("Resolution"));
        Play.Do("click Res Left");
        Play.Do("click Apply");
        Assert.Equal(1600, Screen.width);
        Play.Do("slide Music 0.25");
        Assert.Equal("25", Text("Music Value"));
        Prefabs.Mixer.GetFloat("MusicVol", out float db);
        // The slider's 0.25 is stored as 20·log10(0.25), about -12.04 dB, both in the mixer's
        // MusicVol and in PlayerPrefs, while the label shows 25.
        Assert.Equal(20f * Mathf.Log10(0.25f), db, 3);
        Assert.Equal(db, PlayerPrefs.GetFloat("MusicVol"));
        Play.Do("back");
        Assert.True(Obj("Main Menu").activeSelf);
        // Back from settings opened on the main menu returns there with the Menu map still active.
        Assert.Equal(ControlType.Menu, Control);
        // Puts the resolution back to 1920 x 1080, the value the other settings tests start from.
        Screen.SetResolution(1920, 1080, true);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ResolutionStepsStopAtBothEnds()
    {
        Menu();
        Play.Do("click Settings");
        for (int i = 0; i < 4; i++) Play.Do("click Res Right");
        // From the 1920 x 1080 start, four Right clicks reach 2560 x 1440 and five Left clicks
        // reach 1280 x 720; one Right from there gives 1600 x 900, the entry one Left from 1920 x
        // 1080 reaches in the settings test.
        Assert.Equal("2560 x 1440", Text("Resolution"));
        for (int i = 0; i < 5; i++) Play.Do("click Res Left");
        Assert.Equal("1280 x 720", Text("Resolution"));
        Play.Do("click Res Right");
        Assert.Equal("1600 x 900", Text("Resolution"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void VolumesAreSavedInDecibelsAndReadBackAtTheNextStart()
    {
        string file = "PlayerPrefs.txt";
        // PlayerPrefs.txt in the working directory holds the saved settings; its earlier text is
        // kept so the finally block can write it back, or delete the file if none existed, and
        // then reload PlayerPrefs.
        string before = File.Exists(file) ? File.ReadAllText(file) : null;
        try
        {
            Menu();
            Play.Do("click Settings");
            Play.Do("slide Master 0.5");
            Play.Do("slide SFX 0");
            Assert.Equal(-6.0206f, PlayerPrefs.GetFloat("MasterVol"), 3);
            // A slider at 0.5 saves 20·log10(0.5) ≈ -6.0206 dB; a slider at 0 saves -96 dB instead
            // of the minus infinity that log10(0) would give, and its label reads 0.
            Assert.Equal(-96f, PlayerPrefs.GetFloat("SFXVol"));
            Assert.Equal("0", Text("SFX Value"));
            Play.Do("click Settings Back");

            // A second boot reads the saved values back into the mixer and the slider labels;
            // Music, never moved here, shows 100.
            Menu();
            Prefabs.Mixer.GetFloat("MasterVol", out float master);
            Assert.Equal(-6.0206f, master, 3);
            Play.Do("click Settings");
            Assert.Equal("50", Text("Master Value"));
            Assert.Equal("0", Text("SFX Value"));
            Assert.Equal("100", Text("Music Value"));
            Assert.Empty(EngineHost.Errors);
        }
        finally
        {
            if (before == null) File.Delete(file);
            else File.WriteAllText(file, before);
            PlayerPrefs.Reload();
        }
    }

    [Fact]
    public void CreditsWhiteOutFadeTextsSingAndReturnOnAButtonAfterTheWait()
    {
        Menu();
        Play.Do("click Credits");
        Play.Wait(0.1f);
        // 0.1 s after the click the credits whiteout is showing; by 0.3 s CreditsScene has
        // replaced MainMenuScene and the whiteout is clear.
        Assert.True(Alpha("Credits Whiteout") > 0.3f);
        Play.Wait(0.2f);
        Assert.True(Loaded("CreditsScene") && !Loaded("MainMenuScene"));
        Assert.Equal(0f, Alpha("Credits Whiteout"));
        Assert.Equal(0f, Obj("Thanks Text").GetComponent<TMP_Text>().color.a);
        Play.Wait(2.5f);
        Assert.Equal(1f, Obj("Thanks Text").GetComponent<TMP_Text>().color.a, 2);
        Assert.True(Obj("Ending Theme").GetComponent<AudioSource>().isPlaying);
        KrillSinger singer = Play.Find<KrillSinger>();
        Assert.False(singer.NoteParticles.isStopped);
        Play.Do("attack");
        // The first attack, about 2.8 s into the credits, does not leave; the one a second later
        // returns to the main menu.
        Assert.True(Loaded("CreditsScene"));
        Play.Wait(1f);
        Assert.NotEqual(0f, singer.transform.position.y);
        Play.Do("attack");
        Play.Wait(0.1f);
        Assert.True(Loaded("MainMenuScene") && Obj("Main Menu").activeSelf);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void CreditsVideoEndReturnsToTheMainMenu()
    {
        Menu();
        Play.Do("click Credits");
        Play.Wait(0.5f);
        VideoPlayer video = Play.Find<VideoPlayer>();
        // Seeks to 0.5 s before the clip's end: 0.3 s later the credits are still loaded, and by
        // 0.6 s the video has ended and the main menu is back.
        video.time = video.length - 0.5;
        Play.Wait(0.3f);
        Assert.True(Loaded("CreditsScene"));
        Play.Wait(0.3f);
        Assert.True(Loaded("MainMenuScene"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void FinaleZoomsFadesToWhiteAndTheTransitionLoadsTheCredits()
    {
        Level();
        // The finale follows the boss's death: no enemy is left for the camera framing to zoom to.
        Object.Destroy(Play.Find<Enemy>().gameObject);
        Play.Wait(2.5f);
        CinemachineVirtualCamera cam = Play.Find<CinemachineVirtualCamera>();
        FinalSceneShow.BeginCameraMovements();
        Play.Wait(0.35f);
        // 0.35 s into the camera movements the field of view is under 31; 7.2 s later it is back
        // at 60, with the white overlay full and the level theme at 0.
        Assert.True(cam.m_Lens.FieldOfView < 31f);
        Play.Wait(7.2f);
        Assert.Equal(60f, cam.m_Lens.FieldOfView, 1);
        Assert.Equal(1f, Alpha("Finale White"), 2);
        Assert.Equal(0f, AudioManager.Instance.GetAudioSourceLevel("Level Theme"));
        Assert.True(FinalSceneShow.IsFinale);
        Play.Find<EndGameTransition>().BeginTransition();
        // The transition keeps Level1 for at least 7.5 s and, by 8.1 s, has loaded CreditsScene
        // and unloaded Level1.
        Play.Wait(7.5f);
        Assert.True(Loaded("Level1"));
        Play.Wait(0.6f);
        Assert.True(Loaded("CreditsScene") && !Loaded("Level1"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void HudFadesInAndHoldsPauseAndBackForItsTime()
    {
        Play.Boot();
        Play.Wait(9f);
        Play.Do("click Play");
        Play.Wait(2.2f);
        // 2.2 s after Play the HUD is still nearly transparent and pause is ignored; 1.4 s later
        // the HUD is fully shown and pause stops time.
        Assert.True(Obj("Player HUD").GetComponent<CanvasGroup>().alpha < 0.1f);
        Play.Do("pause");
        Assert.Equal(1f, Time.timeScale);
        Play.Wait(1.4f);
        Assert.Equal(1f, Obj("Player HUD").GetComponent<CanvasGroup>().alpha);
        Play.Do("pause");
        Assert.Equal(0f, Time.timeScale);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void HudWidgetsFollowHealthKrillModeHitsAndOverkrill()
    {
        Player player = Level();
        Play.Do("attack");
        Play.Wait(0.3f);
        GameObject enemy = Obj("Basic Enemy");
        Assert.True(enemy.GetComponentInChildren<EnemyHealthBar>().transform.GetChild(0).gameObject.activeSelf);
        Object.Destroy(enemy);
        player.OnHealthChange(-3f);
        float health = player.health / player.healthMax;
        Assert.Equal(health, Obj("Health Fill").GetComponent<Image>().fillAmount, 2);
        // The health fill jumps to the new ratio at once, while the delayed fill lags more than
        // 0.2 behind and catches up within a second.
        Assert.True(Obj("Delayed Fill").GetComponent<Image>().fillAmount > health + 0.2f);
        Play.Wait(1f);
        Assert.Equal(health, Obj("Delayed Fill").GetComponent<Image>().fillAmount, 2);
        player.OnKrillChange(-40f);
        Play.Wait(0.3f);
        KrillGauge gauge = Play.Find<KrillGauge>();
        // After losing 40 krill, the gauge fill is expected at 40 over the gauge's
        // trueMaxFillAmount.
        Assert.Equal(40f / gauge.trueMaxFillAmount, Obj("Gauge Fill").GetComponent<Image>().fillAmount, 2);
        Play.Do("mode_swap");
        Play.Wait(0.3f);
        Assert.Equal(1f, Alpha("Swarm Main"));
        Assert.Equal(0f, Alpha("Solo Main"));
        player.ToggleOverkrill();
        Play.Wait(0.1f);
        Assert.Equal("OVERKRILL", Text("Slam Text"));
        Assert.True(Obj("Slam Text").transform.localScale.x > 1f);
        Assert.Empty(EngineHost.Errors);
    }
}
