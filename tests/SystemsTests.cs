/*
 * Exercises the game's subsystems end to end through the test host: audio playback and fades,
 * camera and screen effects, action-list tweens, boid flocking, voxelization, telemetry export and
 * debug scripts. Tests boot or enter the level with Play, drive input with Play.Do, advance time
 * with Play.Wait, then inspect scene objects. Private state is read by field name through
 * Build.Get, so the Source, Get and Boids helpers depend on those field names. Many tests end by
 * asserting that EngineHost.Errors is empty, which catches exceptions logged during the frames
 * they ran.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ActionSystem;
using ActionSystem.Finale;
using AI.Flocking;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

public class SystemsTests
{
    /// <summary>
    /// Finds the manager's AudioSource whose clip has the given name by reading its private
    /// audioSources array; First throws InvalidOperationException if no source carries that clip.
    /// </summary>
    static AudioSource Source(string clip)
    {
        return Get<AudioSource[]>(AudioManager.Instance, "audioSources").First(s => s.clip.name == clip);
    }

    /// <summary>
    /// Reads a non-public field by name through Build.Get and casts it to T; a wrong type argument
    /// fails at the cast with InvalidCastException.
    /// </summary>
    static T Get<T>(object target, string field)
    {
        return (T)Build.Get(target, field);
    }

    /// <summary>
    /// The manager's private list of the boids it currently owns; boids lent out by TransferBoids
    /// leave this list until they are returned.
    /// </summary>
    static List<Boid> Boids(BoidManager manager)
    {
        return Get<List<Boid>>(manager, "_boids");
    }

    // ---- audio ----

    [Fact]
    public void AudioManagerComesFromResourcesPlaysTheLevelThemeAndOutlivesTheLevel()
    {
        // Entering the level creates the audio manager from a prefab, which is why its name
        // carries the (Clone) suffix.
        Play.ToLevel();
        AudioManager manager = AudioManager.Instance;
        Assert.Equal("AudioManager(Clone)", manager.name);
        Assert.True(Source("Level Theme").isPlaying);
        // 0.2 is the theme's resting volume, and the overkrill tests expect the theme to return to
        // this value after each fade.
        Assert.Equal(0.2f, Source("Level Theme").volume);
        // Loading the master scene replaces the level. The same manager instance must survive that
        // load, but the level theme must stop.
        EngineHost.LoadScene(Game.MasterScene);
        Assert.Same(manager, Play.Find<AudioManager>());
        Assert.False(Source("Level Theme").isPlaying);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void SoundsPlayAndStopByNameOrNumberAndOneShotsGoThroughThePlaceholder()
    {
        Play.Boot();
        AudioManager audio = AudioManager.Instance;
        // Sounds can be addressed by clip name or by index. The test pairs index 12 with the spin
        // clip that is checked below.
        audio.PlaySound("Encounter Start");
        audio.PlaySound(12);
        Assert.True(Source("Encounter Start").isPlaying);
        Assert.True(Source("Krill Twister Spin").isPlaying);
        audio.StopSound(12);
        audio.StopSound("Encounter Start");
        Assert.False(Source("Encounter Start").isPlaying || Source("Krill Twister Spin").isPlaying);

        // Build.Clip makes a half-second clip for the one-shot calls.
        AudioClip clip = Build.Clip("Hit", 0.5f);
        audio.PlayPlaceholder();
        audio.PlayOneShotSp(clip);
        // PlayPlaceholder and PlayOneShotSp leave the Placeholder source's one-shot count at zero.
        Assert.Equal(0, Source("Placeholder").oneShotCount);
        audio.PlayOneShot(clip);
        audio.PlayComboStageUp(9);
        // Between the two count checks, PlayOneShot and PlayComboStageUp(9) together add exactly
        // one one-shot to the Placeholder source.
        Assert.Equal(1, Source("Placeholder").oneShotCount);
        // An unknown name is expected to surface as an array index failure, not to be ignored
        // quietly.
        Assert.Throws<System.IndexOutOfRangeException>(() => audio.PlaySound("No Such Sound"));
    }

    [Fact]
    public void OverkrillMusicMutesTheThemeThenFadesItBack()
    {
        Play.ToLevel();
        AudioManager.Instance.PlayOverkrillMusic(2f);
        // PlayOverkrillMusic picks one of the candidate tracks. Single requires exactly one
        // candidate to be playing, whichever was chosen.
        AudioSource track = new[] { "RP05-EatMyDust-JDoe", "HD02-BanjoTime-ASmith" }.Select(Source).Single(s => s.isPlaying);
        Assert.Equal(0f, Source("Level Theme").volume);
        // 2.1 s is 0.1 s past the 2 s run. By then the track has stopped and the theme's volume is
        // back at 0.2 to three decimals.
        Play.Wait(2.1f);
        Assert.False(track.isPlaying);
        Assert.Equal(0.2f, Source("Level Theme").volume, 3);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void OverkrillMusicStartedAgainTakesOverAndStillFadesTheThemeBack()
    {
        Play.ToLevel();
        // This candidate list is wider than the one in the single-play test, so whichever track
        // the second call picks is covered.
        AudioSource[] tracks = new[] { "RP05-EatMyDust-JDoe", "HD02-BanjoTime-ASmith", "GM05-GrittyGuitarBlues-JDoe" }.Select(Source).ToArray();
        AudioManager.Instance.PlayOverkrillMusic(2f);
        Play.Wait(1f);
        // Calling again at t=1 s restarts the run. At t=2.2 s, past the point where the first call
        // alone would have ended, one track still plays. At t=3.2 s, 0.2 s after the second 2 s
        // run ends, no track plays and the theme is back at 0.2.
        AudioManager.Instance.PlayOverkrillMusic(2f);
        Play.Wait(1.2f);
        Assert.Single(tracks, s => s.isPlaying);
        Play.Wait(1f);
        Assert.DoesNotContain(tracks, s => s.isPlaying);
        Assert.Equal(0.2f, Source("Level Theme").volume, 3);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void LosingFocusPausesTheThemeAndMutesOverkrillUntilFocusReturns()
    {
        Play.ToLevel();
        // A 10 s run keeps the track going for the whole test, so only the focus changes affect
        // it.
        AudioManager.Instance.PlayOverkrillMusic(10f);
        AudioSource track = new[] { "RP05-EatMyDust-JDoe", "HD02-BanjoTime-ASmith" }.Select(Source).Single(s => s.isPlaying);
        float volume = track.volume;
        // Losing focus pauses the theme outright but only zeroes the overkrill track's volume.
        // Regaining focus must restore the exact volume captured before, not a default.
        EngineHost.Focus(false);
        Assert.False(Source("Level Theme").isPlaying);
        Assert.Equal(0f, track.volume);
        EngineHost.Focus(true);
        Assert.True(Source("Level Theme").isPlaying);
        Assert.Equal(volume, track.volume);
    }

    [Fact]
    public void SavedVolumesReachTheMixerWhenTheManagerStarts()
    {
        Play.Boot();
        // The preferences are written after boot and the mixer is read only afterwards. The test
        // expects -12 and -6 to reach the music and SFX parameters while the master stays at 0.
        PlayerPrefs.SetFloat("MusicVol", -12f);
        PlayerPrefs.SetFloat("SFXVol", -6f);
        Assert.NotNull(AudioManager.Instance);
        Prefabs.Mixer.GetFloat("MusicVol", out float music);
        Prefabs.Mixer.GetFloat("SFXVol", out float sfx);
        Prefabs.Mixer.GetFloat("MasterVol", out float master);
        Assert.Equal((-12f, -6f, 0f), (music, sfx, master));
    }

    [Fact]
    public void OneEnemyAttackVoiceAtATime()
    {
        Play.ToLevel();
        // Equals is the debug teleport key (see the teleport test), pressed before the enemy's
        // audio is triggered.
        Play.Do("key Equals");
        Enemy enemy = Play.Find<Enemy>();
        enemy.PlayAttackAudio(0f, 0.5f);
        // The second request inside the same window is refused, so only one attack voice counts as
        // playing; the damage calls below follow the same rule.
        enemy.PlayAttackAudio(0f, 0.5f);
        Assert.Equal(1, AudioManager.Instance.GetAttacksPlaying());
        enemy.PlayDamageAudio(0f, 0.5f);
        enemy.PlayDamageAudio(0f, 0.5f);
        Assert.Equal(1, AudioManager.Instance.GetDamagePlaying());
        // After 0.6 s, longer than the 0.5 passed to each call, both counters are back to zero.
        Play.Wait(0.6f);
        Assert.Equal((0, 0), (AudioManager.Instance.GetAttacksPlaying(), AudioManager.Instance.GetDamagePlaying()));
    }

    [Fact]
    public void MenuButtonPlaysHoverOnSelectAndClickOnClick()
    {
        Play.Boot();
        // Nine seconds carries the boot past the splash to the main menu, as in the start test.
        Play.Wait(9f);
        GameObject play = Scenes.Buttons["Play"].button;
        AudioSource source = play.GetComponent<AudioSource>();
        // Selecting the button through the event system counts as a hover and plays the hover
        // one-shot.
        EventSystem.current.SetSelectedGameObject(play);
        Assert.Equal("UI Hover", source.lastOneShot.name);
        Play.Do("click Play");
        Assert.Equal("UI Click", source.lastOneShot.name);
        // The count stays at two because the button is already selected, so the click adds no
        // second hover. Compare the next test, where a click on an unselected button plays both.
        Assert.Equal(2, source.oneShotCount);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ClickingAButtonHoversItFirst()
    {
        Play.Boot();
        Play.Wait(9f);
        Play.Do("click Play");
        AudioSource source = Scenes.Buttons["Play"].button.GetComponent<AudioSource>();
        // Without a prior selection, the simulated click selects the button first, so the hover
        // one-shot is recorded ahead of the click.
        Assert.Equal(new[] { "UI Hover", "UI Click" }, source.oneShots.Select(c => c.name));
    }

    [Fact]
    public void ShowPrintsImagesSoundsTheCameraEffectsAndTheSwarm()
    {
        Player player = Play.ToLevelAlone();
        // The damage, the mode swap and the held c_select set up the effects, swarm and
        // construct-button lines that the dump is checked for.
        player.OnTakeDamage(new DamageData(1f));
        Play.Do("mode_swap");
        Play.Do("hold c_select");
        // Program.Show renders the scene as text, with one line each for sounds, one-shots, camera
        // and targets, effects and the swarm.
        string screen = Program.Show();
        Assert.Contains("/Construct Button 1: image Cannon\n", screen);
        Assert.Matches("\nsounds: .*Level Theme", screen);
        Assert.Matches("\none-shots: .*UI Click", screen);
        Assert.Matches(@"\ncamera: fov [\d.]+ \| targets: Camera Framing\neffects: shake, vignette\nswarm: 30 boids around \(.*\), following\n", screen);
        // A second dump straight after the first has no one-shots line, so one-shots are reported
        // only once, for the span since the previous dump.
        Assert.DoesNotContain("one-shots", Program.Show());
    }

    // ---- camera and screen effects ----

    [Fact]
    public void HittingTheEnemyInSwarmModeShakesTheCamera()
    {
        Play.ToLevel();
        CinemachineImpulseSource impulse = Play.Find<CinemachineImpulseSource>();
        // The check compares against the count at this point rather than zero, so it holds
        // whatever impulses entering the level already produced.
        int before = impulse.impulseCount;
        Play.Do("mode_swap");
        Play.Do("attack");
        Play.Wait(0.5f);
        // A swarm-mode attack must raise at least one impulse, and the impulse definition's
        // amplitude gain must be 3.5.
        Assert.True(impulse.impulseCount > before);
        Assert.Equal(3.5f, impulse.m_ImpulseDefinition.m_AmplitudeGain);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ScreenWaveAndDamageVignetteShowWhileTheyRun()
    {
        Play.ToLevel();
        ScreenEffectController screen = ScreenEffectController.instance;
        var list = new ActionList();
        list.Add(new ScreenWave(Vector3.zero, 0.2f, 1f, 1f));
        list.Add(new DamageVignette(3f, 2f, 1f));
        // After 0.5 s both renderer features are active and their materials carry mid-run values:
        // 0.4 for the wave's distance from centre and 1 for the vignette intensity.
        list.Update(0.5f);
        Assert.True(Get<ScriptableRendererFeature>(screen, "_screenWave").isActive);
        Assert.Equal(0.4f, Get<Material>(screen, "swMaterial").GetFloat("_WaveDistanceFromCenter"), 3);
        Assert.True(Get<ScriptableRendererFeature>(screen, "_damageVignette").isActive);
        Assert.Equal(1f, Get<Material>(screen, "damageMaterial").GetFloat("_VignetteIntensity"), 3);
        // Another 0.6 s (1.1 s in all) ends both actions, and each one switches its renderer
        // feature off as it finishes.
        list.Update(0.6f);
        Assert.False(Get<ScriptableRendererFeature>(screen, "_screenWave").isActive);
        Assert.False(Get<ScriptableRendererFeature>(screen, "_damageVignette").isActive);
    }

    [Fact]
    public void EnemiesInTheFramingTriggerJoinTheTargetGroupAndNarrowTheView()
    {
        Play.ToLevel();
        CinemachineTargetGroup group = Play.Find<CinemachineTargetGroup>();
        CinemachineVirtualCamera vcam = Play.Find<CinemachineVirtualCamera>();
        Enemy enemy = Play.Find<Enemy>();
        // At level start the target group holds the framing anchor and the enemy, and with the
        // enemy in the group the field of view rounds to 49.
        Assert.Equal(new[] { "Camera Framing", "Basic Enemy" }, group.m_Targets.Select(t => t.target.name));
        Assert.Equal(49f, vcam.m_Lens.FieldOfView, 0);
        // Within 4 s of the enemy being destroyed it leaves the group, and with only the anchor
        // left the view widens to about 53.
        Object.Destroy(enemy.gameObject);
        Play.Wait(4f);
        Assert.Single(group.m_Targets);
        Assert.Equal(53f, vcam.m_Lens.FieldOfView, 0);
    }

    [Fact]
    public void FollowCameraFramesItsTargetsAndTheBillboardFacesTheCamera()
    {
        Play.ToLevel();
        // The midpoint is taken at level start, before the 2 s wait lets the camera settle.
        Vector3 mid = (Play.Find<Player>().transform.position + Play.Find<Enemy>().transform.position) / 2f;
        Play.Wait(2f);
        Transform follow = GameObject.Find("Follow Camera").transform;
        // The follow camera should sit within 1 unit of that midpoint, offset 12 up and 10 back.
        Assert.True(Vector3.Distance(follow.position, mid + new Vector3(0f, 12f, -10f)) < 1f);
        // The overlay camera must share the follow camera's field of view so the two layers line
        // up.
        Assert.Equal(follow.GetComponent<Camera>().fieldOfView, GameObject.Find("Overlay Camera").GetComponent<Camera>().fieldOfView);
        Transform board = GameObject.Find("Billboard").transform;
        // The billboard's forward axis must point at the main camera to within 0.1 degree.
        Assert.True(Vector3.Angle(board.forward, Camera.main.transform.position - board.position) < 0.1f);
    }

    // ---- action tweens ----

    [Fact]
    public void ActionTestCubeRisesToThreeAndActionAnimationBuildsItsMove()
    {
        Play.ToLevel();
        // By the time the level is ready, the action test cube has reached height 3.
        Assert.Equal(new Vector3(0f, 3f, 0f), GameObject.Find("Action Test Cube").transform.position);

        var target = new GameObject("Moved");
        // This animation sets no constructorIndex; ToAction must still build a Move from a Vector3
        // target and an object reference.
        var animation = new ActionAnimation
        {
            actionName = ActionExposer.Names.Move, duration = 1f,
            parameters = new[]
            {
                new ParameterBlock { parameterType = ParameterBlock.ParameterType.Vector3, vec3 = new Vector3(1f, 2f, 3f) },
                new ParameterBlock { parameterType = ParameterBlock.ParameterType.ObjectReference, objRef = target },
            },
        };
        var list = new ActionList();
        list.Add(Assert.IsType<Move>(animation.ToAction()));
        // At the midpoint of the 1 s duration the target sits at half of (1, 2, 3), and the second
        // half lands it exactly on the end point.
        list.Update(0.5f);
        Assert.Equal(new Vector3(0.5f, 1f, 1.5f), target.transform.position);
        list.Update(0.5f);
        Assert.Equal(new Vector3(1f, 2f, 3f), target.transform.position);
    }

    // A Move row's blocks in the order of the row's names, as the editor lays them out.
    static ActionAnimation MoveRow(int row, params (string name, object value)[] values)
    {
        // For each parameter name of the row, in the row's order, the value with that name is
        // looked up and wrapped by its runtime type. A GameObject becomes an object reference and
        // a float becomes Float. Anything else is unboxed as Vector3, which throws
        // InvalidCastException for other types. A name with no matching value makes First throw.
        ParameterBlock[] blocks = ActionExposer.ParamNames(ActionExposer.Names.Move, row).Select(n => values.First(v => v.name == n).value).Select(v => v switch
        {
            GameObject go => new ParameterBlock { parameterType = ParameterBlock.ParameterType.ObjectReference, objRef = go },
            float f => new ParameterBlock { parameterType = ParameterBlock.ParameterType.Float, floatVal = f },
            _ => new ParameterBlock { parameterType = ParameterBlock.ParameterType.Vector3, vec3 = (Vector3)v },
        }).ToArray();
        // constructorIndex carries the row number, so ToAction knows which parameter layout the
        // blocks follow.
        return new ActionAnimation { actionName = ActionExposer.Names.Move, constructorIndex = row, duration = 1f, parameters = blocks };
    }

    [Fact]
    public void FilteredMoveRowsBuildFilteredMovesAndOtherNamesAreRefused()
    {
        Play.Boot();
        var target = new GameObject("Moved");
        target.transform.position = new Vector3(0f, 2f, 0f);
        var list = new ActionList();
        // Row 4 with filter (1, 0, 1) moves only along x and z. Going from (0, 2, 0) toward (4, 4,
        // 4) ends at (4, 2, 4), so y is kept.
        list.Add(MoveRow(4, ("Target Position", new Vector3(4f, 4f, 4f)), ("Target Object", target), ("Filter", new Vector3(1f, 0f, 1f))).ToAction());
        list.Update(1f);
        Assert.Equal(new Vector3(4f, 2f, 4f), target.transform.position);
        // Row 6 moves by a direction and a distance. Three units along +x from (4, 2, 4) gives (7,
        // 2, 4), and the filter again holds y.
        list.Add(MoveRow(6, ("Target Direction", Vector3.right), ("Distance", 3f), ("Target Object", target), ("Filter", new Vector3(1f, 0f, 1f))).ToAction());
        list.Update(1f);
        Assert.Equal(new Vector3(7f, 2f, 4f), target.transform.position);
        // A Move layout relabelled as Rotate must make ToAction throw. Assert.Throws demands
        // exactly System.Exception, not a subclass.
        ActionAnimation rotate = MoveRow(0, ("Target Position", new Vector3(0f, 90f, 0f)), ("Target Object", target));
        rotate.actionName = ActionExposer.Names.Rotate;
        Assert.Throws<System.Exception>(() => rotate.ToAction());
    }

    [Fact]
    public void DamageRadiusSpawnsAtItsOffsetAndAOneShotPlaysAtFullVolume()
    {
        Play.ToLevel();
        var owner = new GameObject("Owner");
        owner.transform.position = new Vector3(5f, 0f, 0f);
        var list = new ActionList();
        list.Add(new MakeDamageRadius(owner, 1f, new DamageData(1f), new Vector3(0f, 0f, 2f), Vector3.one, LayerMask.NameToLayer("PlayerHit")));
        list.Add(new PlayAudio(null, Build.Clip("Ping"), true, 0.1f));
        list.Update(0.1f);
        // The radius spawns at the owner's position plus the offset: (5, 0, 0) + (0, 0, 2) = (5,
        // 0, 2).
        Assert.Equal(new Vector3(5f, 0f, 2f), Play.Find<DamageRadius>().transform.position);
        // With a null source, the PlayAudio one-shot lands on the Placeholder source and plays at
        // volume 1.
        Assert.Equal(1f, Source("Placeholder").lastOneShotVolume);
    }

    [Fact]
    public void ActionClassesReachTheirEndValues()
    {
        Play.ToLevel();
        GameObject go = Build.Obj("Target", null, typeof(Rigidbody), typeof(MeshRenderer));
        var parent = new GameObject("Parent");
        GameObject ui = Build.Ui("UI", null, typeof(Image), typeof(CanvasGroup));
        TextMeshProUGUI text = Build.Text("Text", ui);
        var trail = go.AddComponent<TrailRenderer>();
        Material mat = Build.Material("M").Declare("_Tint", (Vector4)Color.black).Declare("_Visibility", 0f);
        Sprite sprite = Build.Sprite("S");
        var calls = new List<Color>();
        var list = new ActionList();
        list.Add(new LocalMove(new Vector3(1f, 0f, 0f), go, 1f));
        list.Add(new Rotate(new Vector3(0f, 90f, 0f), go, 1f));
        // ParentFor and ShowFor hold a state only while they run. Mid-run the object is parented
        // and shown; once they end it is unparented and hidden again.
        list.Add(new ParentFor(parent, go, 1f, 0f, ActionGroup.KrillAbility));
        list.Add(new ShowFor(go, 1f, 0f, ActionGroup.KrillMovement));
        list.Add(new TrailSet(trail, 1f));
        list.Add(new ShiftColor(Color.white, mat, 1f));
        list.Add(new ShaderEase(0f, 5f, "_Glow", mat, 1f));
        // ChangeColor reports each step's colour to the callback, so the last colour recorded must
        // be the end colour, red.
        list.Add(new ChangeColor(Color.black, Color.red, 0f, 1f, (c, a) => calls.Add(c), 1f));
        list.Add(new ShiftImage(Color.red, ui.GetComponent<Image>(), 1f));
        list.Add(new FillImage(0.25f, ui.GetComponent<Image>(), 1f));
        list.Add(new ScaleImage(new Vector2(10f, 20f), ui.GetComponent<Image>(), 1f));
        // StepText reveals the string a letter at a time. Halfway through, two of the five letters
        // of "Krill" show.
        list.Add(new StepText(text, "Krill", 1f));
        list.Add(new ChangeImage(sprite, ui.GetComponent<Image>(), 1f));
        // The first vector is the end scale, as the final check of a localScale of 3 shows.
        list.Add(new UIScale(Vector3.one * 3f, Vector3.one, ui, 1f));
        list.Add(new Fade(0f, ui.GetComponent<CanvasGroup>(), 1f));
        // At the midpoint the velocity along forward is (0, 0, 2), half of the 4 passed in.
        list.Add(new Knockback(go, 4f, 0f, Vector3.forward, 1f));
        list.Add(new CameraZoomAction(Play.Find<CinemachineVirtualCamera>(), 20f, 1f));
        // MusicFadeout is expected to leave the level theme at volume 0 once it ends.
        list.Add(new MusicFadeout(0.2f, 0f, "Level Theme", 1f));
        // Scale blocks its lane by default, so it goes last.
        list.Add(new Scale(new Vector3(2f, 2f, 2f), go, 1f));
        // Kill should destroy parent when it runs, which is why the test checks parent only after
        // a further wait.
        list.Add(new Kill(parent, 1f, 0f, ActionGroup.AttackAnimation, true));
        // The first 0.5 s checks mid-run states. The six 0.1 s steps that follow make 1.1 s in
        // all, by which every action must have ended at its end value.
        list.Update(0.5f);
        Assert.Same(parent.transform, go.transform.parent);
        Assert.True(go.GetComponent<MeshRenderer>().enabled && trail.enabled);
        Assert.Equal("Kr", text.text);
        Assert.Equal(new Vector3(0f, 0f, 2f), go.GetComponent<Rigidbody>().velocity);
        for (int i = 0; i < 6; i++) list.Update(0.1f);
        // IsEmpty shows that every action removed itself from the list once it was done.
        Assert.True(list.IsEmpty);
        Assert.Equal(new Vector3(1f, 0f, 0f), go.transform.localPosition);
        Assert.Equal(90f, go.transform.eulerAngles.y, 3);
        Assert.Equal(Vector3.one * 2f, go.transform.localScale);
        Assert.Null(go.transform.parent);
        Assert.False(go.GetComponent<MeshRenderer>().enabled || trail.enabled);
        Assert.Equal((Vector4)Color.white, mat.GetVector("_Tint"));
        Assert.Equal(5f, mat.GetFloat("_Glow"));
        Assert.Equal(Color.red, calls.Last());
        Assert.Equal(Color.red, ui.GetComponent<Image>().color);
        Assert.Equal(0.25f, ui.GetComponent<Image>().fillAmount);
        Assert.Equal(new Vector2(10f, 20f), ((RectTransform)ui.transform).sizeDelta);
        Assert.Equal("Krill", text.text);
        Assert.Same(sprite, ui.GetComponent<Image>().sprite);
        Assert.Equal(Vector3.one * 3f, ui.transform.localScale);
        Assert.Equal(0f, ui.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(20f, Play.Find<CinemachineVirtualCamera>().m_Lens.FieldOfView);
        Assert.Equal(0f, Source("Level Theme").volume);
        // Unity defers destruction to the end of the frame, so the test waits before Unity's bool
        // conversion can report the object as destroyed.
        Play.Wait(0.1f);
        Assert.False(parent);
    }

    [Fact]
    public void EaseOutElasticOvershootsEarlyThenSettles()
    {
        // The elastic ease overshoots early, already reading 1.25 at 10% of the way, and has
        // settled to 1 within two decimals by 90%.
        Assert.Equal(1.25f, Easing.Interpolate(Easing.EaseType.EaseOutElastic, 0.1f), 3);
        Assert.Equal(1f, Easing.Interpolate(Easing.EaseType.EaseOutElastic, 0.9f), 2);
    }

    // ---- boids ----

    [Fact]
    public void SwarmSpawnsUnderKroidSwarmAndFollowsThePlayerInSwarmMode()
    {
        Player player = Play.ToLevel();
        GameObject swarm = GameObject.Find("Kroid Swarm");
        // All 30 boids spawn as children of the swarm object.
        Assert.Equal(30, swarm.transform.childCount);
        Play.Do("mode_swap");
        // Moving for 1 s and then stopping leaves the flock a displacement to catch up with before
        // sampling begins.
        Play.Do("move 1 0");
        Play.Wait(1f);
        Play.Do("move 0 0");
        // The flock swings about the player as one tight group: its centre averages out at the player.
        Vector3 mean = Vector3.zero;
        // Over 180 frames at 60 fps (3 s), every boid must stay within 1.5 of that frame's
        // centroid. The centroid averaged over all frames must lie within 2.5 of the player, even
        // though a single frame's centroid may swing further.
        for (int frame = 0; frame < 180; frame++)
        {
            Play.Wait(1f / 60f);
            Vector3 centre = Vector3.zero;
            foreach (Transform boid in swarm.transform) centre += boid.position / 30f;
            foreach (Transform boid in swarm.transform) Assert.True(Vector3.Distance(boid.position, centre) < 1.5f);
            mean += centre / 180f;
        }
        Assert.True(Vector3.Distance(mean, player.transform.position) < 2.5f);
        Assert.Empty(EngineHost.Errors);
    }

    // A manager of two boids placed by hand, with only the named rule's coefficient on.
    static List<Boid> Pair(string rule, Vector3 a, Vector3 b)
    {
        Play.Boot();
        // Builds a BoidManager with two boids under a fresh object.
        BoidManager manager = PlayerRig.Swarm(new GameObject("Swarm"), null, 2);
        Build.Set(manager, "SpawnRadius", 0f);
        // Every coefficient but the named one is zeroed, so the test sees that rule's force alone.
        // A name that is not in the list zeroes all five.
        foreach (string c in new[] { "Cohesion", "Alignment", "Separation", "Wander", "Seek" }) Build.Set(manager, c + "Coefficient", c == rule ? 1f : 0f);
        // A short wait lets the manager spawn its boids before they are read and moved by hand.
        Play.Wait(0.02f);
        List<Boid> boids = Boids(manager);
        boids[0].transform.position = a;
        boids[1].transform.position = b;
        return boids;
    }

    [Fact]
    public void CohesionPullsNeighboursTogetherAndSeparationPushesCloseOnesApart()
    {
        // Cohesion must close a 2.5 gap below 2.4 within 0.2 s, and separation must open a 0.5 gap
        // beyond 0.6.
        List<Boid> boids = Pair("Cohesion", Vector3.zero, new Vector3(2.5f, 0f, 0f));
        Play.Wait(0.2f);
        Assert.True(Vector3.Distance(boids[0].transform.position, boids[1].transform.position) < 2.4f);
        boids = Pair("Separation", Vector3.zero, new Vector3(0.5f, 0f, 0f));
        Play.Wait(0.2f);
        Assert.True(Vector3.Distance(boids[0].transform.position, boids[1].transform.position) > 0.6f);
        // At 5 apart cohesion leaves the distance unchanged to three decimals, so 5 lies beyond
        // the neighbour range while 2.5 lies within it.
        boids = Pair("Cohesion", Vector3.zero, new Vector3(5f, 0f, 0f));
        Play.Wait(0.2f);
        Assert.Equal(5f, Vector3.Distance(boids[0].transform.position, boids[1].transform.position), 3);
    }

    [Fact]
    public void AlignmentMatchesANeighboursHeadingAndSeekHeadsForTheStaticTarget()
    {
        List<Boid> boids = Pair("Alignment", Vector3.zero, new Vector3(0f, 0f, 2f));
        // Only the first boid gets a steering force along +x. With alignment alone, the second
        // boid picking up +x velocity shows that it copied its neighbour's heading.
        boids[0].steeringForce = new Vector3(3f, 0f, 0f);
        Play.Wait(0.05f);
        Assert.True(boids[1].curVelocity.x > 0f);
        boids = Pair("Seek", Vector3.zero, new Vector3(0f, 0f, 2f));
        // Seek steers toward the manager's staticTarget, and both boids must pass x = 1 on the way
        // to x = 10 within 0.5 s.
        Object.FindObjectOfType<BoidManager>().staticTarget = new Vector3(10f, 0f, 0f);
        Play.Wait(0.5f);
        Assert.True(boids[0].transform.position.x > 1f && boids[1].transform.position.x > 1f);
    }

    [Fact]
    public void TransferBoidsLendsFromTheBackAndReturnBoidsTakesThemBack()
    {
        Play.ToLevel();
        BoidManager manager = Play.Find<BoidManager>();
        // Asking for 50 boids lends all 30, so the count is capped at what the manager holds. The
        // lent boids leave its list and are disabled.
        List<Transform> lent = manager.TransferBoids(50);
        Assert.Equal(30, lent.Count);
        Assert.Empty(Boids(manager));
        Assert.All(lent, t => Assert.False(t.GetComponent<Boid>().enabled));
        // Returning the boids re-enables them and puts them back under Kroid Swarm.
        manager.ReturnBoids(lent);
        Assert.Equal(30, Boids(manager).Count);
        Assert.All(lent, t => Assert.True(t.GetComponent<Boid>().enabled && t.parent.name == "Kroid Swarm"));
        // A further 0.1 s checks that the returned boids run without logging errors.
        Play.Wait(0.1f);
        Assert.Empty(EngineHost.Errors);
    }

    // ---- krill fill and voxels ----

    [Fact]
    public void KrillFillBorrowsBoidsForItsVoxelsAndReturnsThemWhenDestroyed()
    {
        Play.ToLevel();
        BoidManager manager = Play.Find<BoidManager>();
        // Digit0 spawns a Krill Fill at (0, 10, 0) whose 20 voxel children are boids taken from
        // the swarm's 30, leaving 10.
        Play.Do("key Digit0");
        Play.Wait(0.1f);
        GameObject fill = GameObject.Find("Krill Fill(Clone)");
        Assert.Equal(new Vector3(0f, 10f, 0f), fill.transform.position);
        Assert.Equal(20, fill.transform.childCount);
        Assert.Equal(10, Boids(manager).Count);
        // The voxel mesh is built from the same mesh the mesh filter renders.
        Assert.Same(fill.GetComponent<DisplayVoxelMesh>().voxelMesh.meshToVoxelize, fill.GetComponent<MeshFilter>().sharedMesh);
        // BackQuote destroys the fill. The b && check skips list entries whose objects were
        // destroyed; all 30 boids must be live again, enabled and under Kroid Swarm.
        Play.Do("key BackQuote");
        Play.Wait(0.1f);
        Assert.False(fill);
        Assert.Equal(30, Boids(manager).Count(b => b && b.enabled && b.transform.parent.name == "Kroid Swarm"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void CubeVoxelsCountBoundsAndHalfSize()
    {
        Play.Boot();
        VoxelMesh voxels = Systems.CubeVoxels();
        // The far faces (+x, +y, +z) give 271 cells; the near faces lie on cell edges, where float
        // rounding puts the cells a hair off their plane, so only the edges shared with far faces count.
        Assert.Equal(271, voxels.GetVoxelCount());
        // The bounds are those of a unit cube centred at the origin, and a half-size of 0.05 means
        // cells 0.1 wide.
        Assert.Equal(new Bounds(Vector3.zero, Vector3.one), voxels.GetMeshBounds());
        Assert.Equal(0.05f, voxels.GetHalfSize(), 5);
        Vector3[] some = voxels.GetVoxels(100);
        Assert.Equal(100, some.Length);
        // Each cell returned has a coordinate above 0.44, as cells on the far faces do.
        Assert.All(some, p => Assert.True(Mathf.Max(p.x, p.y, p.z) > 0.44f));
        // A count of 0 returns every cell rather than none.
        Assert.Equal(271, voxels.GetVoxels(0).Length);
    }

    [Fact]
    public void OptVoxelizeOnKeyEightAndVoxelizeByPhysicsFillTheCube()
    {
        Play.ToLevel();
        GameObject voxelizer = GameObject.Find("Voxelizer");
        Play.Do("key Alpha8");
        // Alpha8 runs OptVoxelize on the voxelizer, which yields 602 cells.
        Assert.Equal(602, voxelizer.GetComponent<OptVoxelize>().voxelCount);
        Voxelize physics = voxelizer.GetComponent<Voxelize>();
        physics.CreateVoxels();
        // Voxelizing by physics gives 2 cells per axis, 2 × 2 × 2 = 8.
        Assert.Equal(8, physics.GetVoxels().Length);
        // The voxelizer sits 1 up and 3 forward of the debug area.
        Assert.Equal(Systems.DebugArea + new Vector3(0f, 1f, 3f), voxelizer.transform.position);
        Play.Wait(0.02f);
        // A short wait later, the voxelizer's collider is expected to be gone.
        Assert.Null(voxelizer.GetComponent<Collider>());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AFlatQuadVoxelizesIntoOneLayerOfCells()
    {
        Play.Boot();
        var quad = new Mesh("Quad");
        quad.vertices = new[] { new Vector3(-0.5f, 0f, -0.5f), new Vector3(0.5f, 0f, -0.5f), new Vector3(-0.5f, 0f, 0.5f), new Vector3(0.5f, 0f, 0.5f) };
        quad.triangles = new[] { 0, 2, 3, 0, 3, 1 };
        VoxelMesh voxels = Build.Asset(() => new VoxelMesh { meshToVoxelize = quad });
        voxels.CalculateVoxels();
        // The quad gives 100 cells, which with the 0.1-wide cells of the cube test is one layer of
        // 10 by 10.
        Assert.Equal(100, voxels.GetVoxelCount());
    }

    [Fact]
    public void VoxelizeByPhysicsKeepsWorldSizedCellsOnAScaledObject()
    {
        Play.ToLevel();
        GameObject voxelizer = GameObject.Find("Voxelizer");
        voxelizer.transform.localScale = Vector3.one * 0.55f; // 0.55 wide: the second cell of 0.5 holds its last 0.05
        Voxelize physics = voxelizer.GetComponent<Voxelize>();
        physics.CreateVoxels();
        // Cells keep their world size, so the 0.55-wide object still needs two cells per axis, 8
        // in all.
        Assert.Equal(8, physics.GetVoxels().Length);
        Assert.Empty(EngineHost.Errors);
    }

    // ---- telemetry ----

    [Fact]
    public void QuitWritesTheTelemetryCsvIntoTheDataFolder()
    {
        Play.ToLevel();
        Play.Do("attack");
        Play.Wait(1f);
        // start is set one second back so a file written within the same second still passes the
        // >= check.
        System.DateTime start = System.DateTime.Now.AddSeconds(-1);
        try
        {
            // Quitting sets a static quitGame flag on these three classes. The finally block
            // clears the flags even if Quit throws, so later tests in the same process are not
            // seen as quitting.
            EngineHost.Quit();
        }
        finally
        {
            foreach (System.Type t in new[] { typeof(AudioManager), typeof(TelemetrySystem), typeof(PlayerController) })
                t.GetField("quitGame", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }
        // Single fails if no new PlaytestData CSV appeared in the data folder, or if more than one
        // did.
        FileInfo csv = new DirectoryInfo(Application.dataPath).GetFiles("PlaytestData_*.csv").Single(f => f.LastWriteTime >= start);
        string[] rows = File.ReadAllLines(csv.FullName);
        // Rows look like name,value,...; Value finds the one row that starts with the name and
        // parses its second field.
        float Value(string name) => float.Parse(rows.Single(r => r.StartsWith(name + ",")).Split(',')[1]);
        Assert.True(Value("Total Damage Dealt By Player") > 0f);
        // With only solo play, all damage dealt is solo damage, swarm time is zero and solo time
        // equals the total playtime.
        Assert.Equal(Value("Total Damage Dealt By Player"), Value("Damage Dealt By Player in Solo Mode"));
        Assert.Equal(0f, Value("Amount of Time In Swarm Mode"));
        Assert.Equal(Value("Total Playtime"), Value("Amount of Time In Solo Mode"));
        // The death row ends in two empty fields, the same shape as the Ints export in the next
        // test.
        Assert.Contains("Player Death Count,0,,", rows);
    }

    [Fact]
    public void AveragesAndTimersExportWhatTheyGathered()
    {
        Play.Boot();
        TelemetrySystem telemetry = TelemetrySystem.instance;
        telemetry.CreateDataPointAverageInt("Ints");
        telemetry.CreateDataPointAverageFloat("Floats");
        telemetry.CreateDataPointTimer("Timer", false, "Group", "Info");
        // The samples are 1, 2 and 4, with a sum of 7.
        foreach (int v in new[] { 1, 2, 4 })
        {
            telemetry.AddNewValueForDataAverageInt("Ints", v);
            telemetry.AddNewValueForDataAverageFloat("Floats", v);
        }
        // The timer was created with false and stays stopped here, so this half second is not
        // counted.
        Play.Wait(0.5f);
        telemetry.ChangeStateOfTimer("Timer", true);
        Play.Wait(1f);
        telemetry.ChangeStateOfTimer("Timer", false);
        Play.Wait(0.5f);
        var dpTimers = Get<List<DataPointTimer>>(telemetry, "dpTimers");
        // The int average is 7 / 3 in integer division, which gives 2; the float average gives
        // 2.333 and more digits.
        Assert.Equal("Ints,2,,", Get<List<DataPointAverageInt>>(telemetry, "dpAvgInts")[0].ExportData());
        Assert.StartsWith("Floats,2.333", Get<List<DataPointAverageFloat>>(telemetry, "dpAvgFloats")[0].ExportData());
        string[] timer = dpTimers.Single(t => t.name == "Timer").ExportData().Split(',');
        // Only the 1 s between the two state changes is counted, out of 2 s of waiting, checked to
        // one decimal; the group and info strings land in the third and fourth fields.
        Assert.Equal(1f, float.Parse(timer[1]), 1);
        Assert.Equal(("Group", "Info"), (timer[2], timer[3]));
    }

    // ---- debug scripts ----

    [Fact]
    public void BoxTestBoxesTakeTheColourOfTheMoveAlongTheirAxisThenReset()
    {
        Play.ToLevel();
        Renderer x = GameObject.Find("Box X").GetComponent<Renderer>(), z = GameObject.Find("Box Z").GetComponent<Renderer>();
        // Moving along -x turns the X box blue and leaves Z white; moving along +z turns Z green.
        Play.Do("move -1 0");
        Assert.Equal((Color.blue, Color.white), (x.material.color, z.material.color));
        Play.Do("move 0 1");
        Assert.Equal(Color.green, z.material.color);
        // After 1.2 s both boxes are back to white.
        Play.Wait(1.2f);
        Assert.Equal((Color.white, Color.white), (x.material.color, z.material.color));
        // These debug moves leave the player in solo control.
        Assert.Equal(PlayerController.ControlType.Solo, PlayerController.Instance.ActiveControl);
    }

    [Fact]
    public void TeleportKeysStepThePlayerThroughThePoints()
    {
        Player player = Play.ToLevel();
        // Equals steps forward through the teleport points: first the debug area, then (0, 0,
        // -20).
        Play.Do("key Equals");
        Assert.Equal(Systems.DebugArea, player.transform.position);
        Play.Do("key Equals");
        Assert.Equal(new Vector3(0f, 0f, -20f), player.transform.position);
        // Two Minus presses step back two points, to the origin.
        Play.Do("key Minus");
        Play.Do("key Minus");
        Assert.Equal(Vector3.zero, player.transform.position);
    }

    [Fact]
    public void TriOverlapTestSeesTheBoxTouchTheTriangle()
    {
        Play.ToLevel();
        TriOverlapTest test = Play.Find<TriOverlapTest>();
        // The box starts clear of the triangle.
        Assert.False(Get<bool>(test, "overlap"));
        test.aabbPos = Vector3.zero;
        // A 0.02 s wait lets the script recompute the flag after each change.
        Play.Wait(0.02f);
        Assert.True(Get<bool>(test, "overlap"));
        // A 0.2-wide box at (0.9, 0.9, 0.9) is clear of the triangle again.
        test.aabbPos = new Vector3(0.9f, 0.9f, 0.9f);
        test.aabbSize = Vector3.one * 0.2f;
        Play.Wait(0.02f);
        Assert.False(Get<bool>(test, "overlap"));
    }

    [Fact]
    public void KeyMShakesThePlayerIcons()
    {
        Play.ToLevel();
        Object.Destroy(Play.Find<Enemy>().gameObject);
        Transform icons = GameObject.Find("Player Icons").transform;
        Vector3 rest = icons.localPosition;
        // M shakes the icons: 0.1 s later they are off their rest position, and by 0.6 s they are
        // back exactly at rest.
        Play.Do("key M");
        Play.Wait(0.1f);
        Assert.NotEqual(rest, icons.localPosition);
        Play.Wait(0.5f);
        Assert.Equal(rest, icons.localPosition);
    }
}
