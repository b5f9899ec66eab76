/*
 * Drives the level through Play commands and timed waits to check the arena encounter: the
 * trigger, the intro cut-scene that pauses the game, the waves and their spawn queue, the end
 * report, the combo rank, checkpoints and death, the dividers and the tutorial prompts. The
 * helpers build on one another in order. Level loads the level and removes the start's enemy, and
 * WalkIn steps the player into the trigger. Enter also waits out the intro and skips it, and Clear
 * then kills whatever has finished swimming in. Most tests end by asserting that EngineHost logged
 * no errors.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EncounterTests
{
    /// <summary>
    /// The checkpoint the arena's trigger sets and the point a respawn returns the player to;
    /// WalkIn starts just past it at z 57.
    /// </summary>
    static readonly Vector3 Checkpoint = new Vector3(0f, 0f, 55f);

    // The level without the start's enemy, which would otherwise chase the player and hit it.
    static Player Level()
    {
        Player player = Play.ToLevel();
        // Object.Destroy only takes effect at the end of the frame, so the enemy is gone after the
        // first Play step, not on return.
        Object.Destroy(GameObject.Find("Basic Enemy"));
        return player;
    }

    // Steps from just before the arena into its trigger; the encounter starts and its intro clip begins.
    static Encounter WalkIn(Player player)
    {
        // Placing the player at z 57 before moving keeps every walk-in the same length; 0.4 s of
        // forward input carries it into the trigger, and the input is then released so it stops
        // inside.
        player.transform.position = new Vector3(0f, 0f, 57f);
        Play.Do("move 0 1");
        Play.Wait(0.4f);
        Play.Do("move 0 0");
        // GameObject.Find only sees active objects, so the encounter object has to be active at
        // this point or the lookup throws.
        return GameObject.Find("Arena Encounter").GetComponent<Encounter>();
    }

    // The intro's lead-in passes and the game pauses on the panel; a key skips it.
    static Encounter Enter(Player player)
    {
        Encounter encounter = WalkIn(player);
        // The 1.2 s covers the lead-in before the panel pauses the game; Space then resumes it, as
        // TheFirstBasicEnemyPlaysItsIntroUntilAKeyIsPressed checks with time scale 0 and then 1.
        Play.Wait(1.2f);
        Play.Do("key Space");
        return encounter;
    }

    // Kills the enemies that have swum in (the player cannot hit one in its entry), round by round until the end.
    static void Clear(Encounter encounter)
    {
        // At most ten rounds of 2 s, so a wave that never empties stops the loop after 20 s and
        // the caller's assertions report it instead of the test hanging.
        for (int i = 0; i < 10 && encounter.encounterEnemies.Count > 0; i++)
        {
            Play.Wait(2f);
            // Only enemies with an enabled collider have finished their entry. Killing one removes
            // it from encounterEnemies, which the tests assert empty afterwards, so ToArray copies
            // the list first to keep the enumeration from seeing it change.
            foreach (Enemy e in encounter.encounterEnemies.Where(e => e.GetComponent<Collider>().enabled).ToArray())
            {
                // 100 damage is more than any enemy's health in these tests: 10 for a basic, 20
                // for the hammer enemy, 30 for the boss.
                e.OnTakeDamage(new DamageData(100f));
            }
        }
    }

    // The wave's enemies have swum in; standing among them, the player takes at least two hits in 6 s.
    static void AssertTheArenaEngages(Player player)
    {
        // The first 2 s let the wave finish its entry; z 76 then puts the player among the enemies
        // for the 6 s of attacks.
        Play.Wait(2f);
        player.transform.position = new Vector3(0f, 0f, 76f);
        Play.Wait(6f);
        Assert.True(player.health <= player.healthMax - 2f);
        Assert.Empty(EngineHost.Errors);
    }

    static AudioSource Source(string clip)
    {
        // First throws when no source carries a clip of that name, so a missing sound fails the
        // test; the null check skips sources that have no clip.
        return Object.FindObjectsOfType<AudioSource>().First(s => s.clip != null && s.clip.name == clip);
    }

    static string Text(string name)
    {
        // A missing or inactive object makes GameObject.Find return null, and the GetComponent
        // call then throws, failing the test.
        return GameObject.Find(name).GetComponent<TMP_Text>().text;
    }

    [Fact]
    public void WalkingInStartsTheWavesAndClearingThemEndsTheEncounter()
    {
        Player player = Level();
        Encounter encounter = WalkIn(player);
        // Crossing the trigger also records the checkpoint, before the intro has run.
        Assert.Equal(Checkpoint, player.GetComponent<CheckpointManager>().currentCheckpoint);
        Assert.True(Source("Encounter Start").isPlaying);
        // The first wave is two enemies, at x -6 and 6 in that order, and both are still 5 to 10
        // units up while they swim in.
        Assert.Equal(new[] { -6f, 6f }, encounter.encounterEnemies.Select(e => e.transform.position.x));
        Assert.All(encounter.encounterEnemies, e => Assert.InRange(e.transform.position.y, 5f, 10f));
        Play.Wait(1.2f);
        Play.Do("key Space");
        Play.Wait(2f);
        // Two seconds after the intro is skipped, both have come down to y 0, compared to one
        // decimal place.
        Assert.All(encounter.encounterEnemies, e => Assert.Equal(0f, e.transform.position.y, 1));

        // The player is hurt by 3 first, so the full-health check after Clear shows that the
        // encounter's end heals.
        player.OnTakeDamage(new DamageData(3f));
        Clear(encounter);
        Assert.Empty(encounter.encounterEnemies);
        Assert.Equal(player.healthMax, player.health);
        // The victory sound is checked through lastOneShot on the source whose clip is named
        // Placeholder.
        Assert.Equal("Victory", Source("Placeholder").lastOneShot.name);
        var timers = (IEnumerable<DataPointTimer>)Build.Get(TelemetrySystem.instance, "dpTimers");
        // The timer's export is a comma-separated line; its second field is parsed as the
        // encounter's length and must fall between 4 and 20.
        string timer = timers.First(t => t.name == "Arena Encounter Timer").ExportData();
        Assert.InRange(float.Parse(timer.Split(',')[1]), 4f, 20f);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void TheCrownForTheTopRankDropsAndFliesOntoThePlayer()
    {
        Player player = Level();
        Encounter encounter = Enter(player);
        // OnDealDamage is called directly, with no enemy involved, so only the combo changes: five
        // hits of 30 reach scoreIndex 4, the rank that earns the crown.
        for (int i = 0; i < 5; i++) player.OnDealDamage(new DamageData(30f));
        Assert.Equal(4, player.GetComponent<ComboManager>().scoreIndex);
        Clear(encounter);
        // After 0.1 s the crown instance exists and its pick-up sound has started.
        Play.Wait(0.1f);
        GameObject crown = GameObject.Find("ArenaCrown(Clone)");
        Assert.True(Source("Crown Pick Up 3").isPlaying);
        Play.Wait(2.5f);
        // After 2.5 s the crown has been reparented under the player's Crown child.
        Assert.Equal(player.transform.Find("Crown"), crown.transform.parent);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void HitsRaiseTheComboRankAndTakingHitsLowersIt()
    {
        // Play.ToLevel is used instead of Level because the start's enemy has to stay as the
        // target of the attacks.
        Player player = Play.ToLevel();
        // The enemy in front takes the hits without striking back.
        Play.Find<Enemy>().enabled = false;
        ComboManager combo = player.GetComponent<ComboManager>();
        Image letterD = GameObject.Find("Letter D").GetComponent<Image>();
        Assert.False(letterD.enabled);
        // Three attacks 0.6 s apart reach rank D, index 0, which shows its letter and partly fills
        // its bar.
        for (int i = 0; i < 3; i++)
        {
            Play.Do("attack");
            Play.Wait(0.6f);
        }
        Assert.Equal(0, combo.scoreIndex);
        Assert.True(letterD.enabled);
        Assert.True(GameObject.Find("Letter D Fill").GetComponent<Image>().fillAmount > 0f);
        // A hit whose comboScoreValue equals the whole score takes all of it, so the rank drops to
        // -1 and no letter shows.
        player.OnTakeDamage(new DamageData(1f) { comboScoreValue = combo.score });
        Assert.Equal(-1, combo.scoreIndex);
        Assert.False(letterD.enabled);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ALossPastSeveralThresholdsDropsTheRankAsFarAsTheScore()
    {
        Player player = Level();
        ComboManager combo = player.GetComponent<ComboManager>();
        // The score goes 6, 16, 31, which passes two thresholds and reaches index 2.
        foreach (float gain in new[] { 6f, 10f, 15f }) combo.IncreaseScore(gain);
        Assert.Equal(2, combo.scoreIndex);
        // Taking off 28 leaves 3. TheComboDecaysOnlyAfterThreeQuietSeconds shows that 8 holds
        // index 0 and 4 to 5 does not, so 3 is below the first threshold. The rank therefore falls
        // straight to -1, not one step to 1.
        combo.DecreaseScore(28f);
        Assert.Equal(-1, combo.scoreIndex);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void TheReportShowsRankDamageTimeEncounterAndKrill()
    {
        Player player = Level();
        Encounter encounter = Enter(player);
        Clear(encounter);
        Play.Wait(1f);
        // Clear's kills go through OnTakeDamage, not the player's attacks, so the combo is never
        // raised and the rating stays at the lowest, BAD.
        Assert.Equal("BAD", Text("Combo Rating"));
        // 400 matches four of Clear's 100-damage hits.
        Assert.Equal("Total Damage: 400 krillion", Text("Total Damage"));
        // The pattern accepts 00:00:04 to 00:00:19, the same window as the timer check in the
        // first test.
        Assert.Matches(@"^Time: 00:00:(0[4-9]|1\d)$", Text("Encounter Time"));
        Assert.Equal("The Kelp Ring", Text("Encounter Name"));
        // The best krill comes from a fixed set of names, so only membership in that set is
        // checked.
        Assert.Contains(Text("Best Krill"), new[] { "Krillbert", "Sir Krillsalot", "Krillian", "Lil' Shrimpy" });
        // One second after the end, the report body has reached its end marker.
        Assert.Equal(GameObject.Find("Report End Position").transform.position, GameObject.Find("Report Body").transform.position);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AReportGoneWithItsLevelIsNotWrittenByTheNextEncounterEnd()
    {
        Level();
        // The first level's report text is kept so it can be read after that level is gone.
        TMP_Text oldRating = GameObject.Find("Combo Rating").GetComponent<TMP_Text>();
        string before = oldRating.text;
        Play.Wait(2f);
        Play.Do("pause");
        Play.Do("click Main Menu");
        // The waits cover the move to the menu and the load of a new level.
        Play.Wait(4f);
        Play.Do("click Play");
        Play.Wait(3.5f);
        // The new level brings its own start enemy, which is removed the same way Level does.
        Object.Destroy(GameObject.Find("Basic Enemy"));
        // The reload created a new player, so it is found again instead of reusing the old
        // reference.
        Clear(Enter(Play.Find<Player>()));
        Play.Wait(1f);
        Assert.Equal("BAD", Text("Combo Rating"));
        // The new level's end writes only its own report; the old object keeps the text it had.
        Assert.Equal(before, oldRating.text);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void DyingSendsThePlayerToTheCheckpointAndResetsTheEncounter()
    {
        Player player = Level();
        Encounter encounter = Enter(player);
        Play.Wait(2f);
        // The spawned enemies are copied before the death, because the reset empties
        // encounterEnemies and the copies are then checked to be destroyed.
        List<Enemy> spawned = encounter.encounterEnemies.ToList();
        player.OnTakeDamage(new DamageData(100f));
        Assert.True(player.dead);
        Play.Wait(5.5f); // the death's hit stop holds time at a tenth for two seconds, then the 3 s fade
        Assert.False(player.dead);
        Assert.Equal(Checkpoint, player.transform.position);
        Assert.Equal(player.healthMax, player.health);
        Assert.Empty(encounter.encounterEnemies);
        // Unity's overloaded == reports destroyed objects as null, so this checks that each
        // spawned enemy was destroyed.
        Assert.All(spawned, e => Assert.True(e == null));
        WalkIn(player);
        // Walking in again restarts the encounter with the same two-enemy first wave.
        Assert.Equal(2, encounter.encounterEnemies.Count);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void DyingInASceneWithoutTheBlackoutStillRespawns()
    {
        Player player = Level();
        player.GetComponent<CheckpointManager>().blackout = null; // what the lookup gives when "DeathBlackout" is missing
        player.OnTakeDamage(new DamageData(100f));
        // The same 5.5 s as a normal death; the respawn has to happen without the blackout image
        // as well.
        Play.Wait(5.5f);
        Assert.False(player.dead);
        Assert.Equal(player.healthMax, player.health);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void EnemiesQueuedWhenTheArenaResetsLeaveTheQueueSoTheRerunEngages()
    {
        Player player = Level();
        Enter(player);
        Play.Wait(2f);
        player.OnTakeDamage(new DamageData(100f));
        // The blackout image is found only after the lethal hit, once its fade has begun.
        Image blackout = GameObject.Find("DeathBlackout").GetComponent<Image>();
        while (blackout.color.a < 1.16f) Play.Wait(1f / 60f); // 0.1 s before the respawn
        // Standing where the wave ends its entry draws the enemies into the attack queue just
        // before the reset.
        player.transform.position = new Vector3(0f, 0f, 76f);
        Play.Wait(0.5f); // the wave's enemies queue, then the respawn resets the arena
        WalkIn(player);
        // The rerun can only engage if the reset took the queued enemies out of the queue.
        AssertTheArenaEngages(player);
    }

    [Fact]
    public void TheCheckpointFlagRisesAndHealsOnce()
    {
        Player player = Level();
        GameObject flag = GameObject.Find("Flag");
        player.OnTakeDamage(new DamageData(4f));
        Play.Wait(0.5f);
        // Reaching z 52 at the flag raises it to y 3 and heals the 4 damage taken.
        player.transform.position = new Vector3(0f, 0f, 52f);
        Play.Wait(1f);
        Assert.Equal(player.healthMax, player.health);
        Assert.Equal(3f, flag.transform.position.y, 2);
        // Leaving to z 40 and coming back hurt leaves health 4 below max, so the flag heals only
        // once.
        player.transform.position = new Vector3(0f, 0f, 40f);
        Play.Wait(0.5f);
        player.OnTakeDamage(new DamageData(4f));
        player.transform.position = new Vector3(0f, 0f, 52f);
        Play.Wait(1f);
        Assert.Equal(player.healthMax - 4f, player.health);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void DividersRiseWhenTheEncounterStartsAndFallWhenItEnds()
    {
        Player player = Level();
        GameObject[] walls = { GameObject.Find("Entrance Divider"), GameObject.Find("Exit Divider") };
        // Before the encounter, Find gives null for the dividers, meaning they are absent or
        // inactive.
        Assert.All(walls, w => Assert.Null(w));
        Encounter encounter = Enter(player);
        walls = new[] { GameObject.Find("Entrance Divider"), GameObject.Find("Exit Divider") };
        // Once the encounter starts, both dividers stand at y 0, compared to two decimal places.
        Assert.All(walls, w => Assert.Equal(0f, w.transform.position.y, 2));
        Clear(encounter);
        Play.Wait(1f);
        Assert.All(walls, w => Assert.Equal(-10f, w.transform.position.y, 2));
        // When the encounter ends, the dividers sink to -10 and their colliders turn off, so the
        // walls no longer block.
        Assert.All(walls, w => Assert.False(w.GetComponent<Collider>().enabled));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void DividersRaisedAgainAfterADeathBlockOnceMore()
    {
        Player player = Level();
        Encounter encounter = Enter(player);
        // The later assertions use these references, so the same divider objects have to survive
        // the death and be raised again.
        GameObject[] walls = { GameObject.Find("Entrance Divider"), GameObject.Find("Exit Divider") };
        Clear(encounter);
        Play.Wait(1f);
        player.OnTakeDamage(new DamageData(100f));
        Play.Wait(5.5f); // the death resets the dividers and the arena
        WalkIn(player);
        Play.Wait(1f);
        Assert.All(walls, w => Assert.Equal(0f, w.transform.position.y, 2));
        Assert.All(walls, w => Assert.True(w.GetComponent<Collider>().enabled));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void TheFirstBasicEnemyPlaysItsIntroUntilAKeyIsPressed()
    {
        Player player = Level();
        // The HUD is taken as the parent of the ComboRating object.
        GameObject hud = GameObject.Find("ComboRating").transform.parent.gameObject;
        GameObject model = GameObject.Find("krill_model_new");
        Encounter encounter = WalkIn(player);
        Play.Wait(1.2f);
        // While the intro holds, time is stopped, the HUD and the player model are hidden, and the
        // cut-scene camera looks at the first encounter enemy.
        Assert.Equal(0f, Time.timeScale);
        Assert.False(hud.activeSelf);
        Assert.False(model.activeSelf);
        Assert.True(PauseSystem.instance.GetComponentInChildren<PauseSystem>().CutScenePlaying());
        Assert.Equal(encounter.encounterEnemies[0].transform, GameObject.Find("Cutscene Camera").GetComponent<CinemachineVirtualCamera>().LookAt);
        // The panel describes the fish the camera shows.
        Assert.Equal("Grunt Fish", Text("Fish Name"));
        Assert.Equal("Swims straight at you and lunges.", Text("Fish Description"));
        Assert.Equal("Scales, teeth, grudges", Text("Fish Makeup"));
        Assert.Equal("Danger: low", Text("Fish Danger"));
        // Space takes effect at once, with no wait: time runs again, the HUD and model return and
        // the panel is gone.
        Play.Do("key Space");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(hud.activeSelf);
        Assert.True(model.activeSelf);
        Assert.Null(GameObject.Find("Cutscene Panel"));
        // The enemy the intro showed finishes its entry and comes for the player.
        Play.Wait(2f);
        player.transform.position = new Vector3(0f, 0f, 76f);
        Play.Wait(2f);
        // (-6, 0, 82) is where the first enemy's entry ends, the spawn point
        // AQueuedEnemyWaitsForASpawnPointToFree checks. Moving more than 1 unit from it shows the
        // enemy left to attack.
        Assert.True(Vector3.Distance(encounter.encounterEnemies[0].transform.position, new Vector3(-6f, 0f, 82f)) > 1f);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ArenaEnemiesEngageAfterTheTutorialIsClearedWhileItsFishWaitsItsTurn()
    {
        Player player = Play.ToLevel();
        // The start's enemy is killed with a hit instead of destroyed, so the tutorial sees it
        // defeated.
        GameObject.Find("Basic Enemy").GetComponent<Enemy>().OnTakeDamage(new DamageData(100f));
        Play.Wait(3f);
        // z 29 is where the practice fish comes in, as the tutorial tests use.
        player.transform.position = new Vector3(0f, 0f, 29f);
        Play.Wait(1.5f); // the fish has swum in and waits in MasterAI's queue
        player.transform.position = new Vector3(0f, 0f, 45f);
        Play.Wait(0.5f);
        // Crossing z 45 removed the fish even though it was waiting in the queue.
        Assert.Null(GameObject.Find("Tutorial Fish(Clone)"));
        Enter(player);
        AssertTheArenaEngages(player);
    }

    [Fact]
    public void TutorialPromptsShowTheControlTurnGreenWhenDoneAndClearAtTheTrigger()
    {
        Player player = Level();
        TutorialTaskManager tutorial = Play.Find<TutorialTaskManager>();
        Play.Wait(1.2f);
        // The prompt keeps the sprite tag for its control: the move prompt uses index 1 and the
        // attack prompt index 0.
        Assert.Equal("Use <sprite=\"Keyboard_sheet_tiled\" index=1> to swim", Text("Tutorial Text"));
        Assert.Equal("Move Control", GameObject.Find("Tutorial Image").GetComponent<Image>().sprite.name);
        Play.Do("move 0 1");
        Play.Wait(0.6f);
        // Moving for 0.6 s completes the prompt, which turns green.
        Assert.Equal(Color.green, GameObject.Find("Tutorial Text").GetComponent<TMP_Text>().color);
        Play.Do("move 0 0");
        Play.Wait(2f);
        // The green prompt is held for a time and then leaves the queue empty.
        Assert.True(tutorial.IsEmpty());
        player.transform.position = new Vector3(0f, 0f, 29f);
        Play.Wait(1f);
        Assert.Equal("Press <sprite=\"Keyboard_sheet_tiled\" index=0> to attack the fish", Text("Tutorial Text"));
        Play.Do("attack");
        Play.Wait(2.5f);
        // After the first attack on the practice fish, the prompt changes to the repeat prompt.
        Assert.Equal("Again! <sprite=\"Keyboard_sheet_tiled\" index=0>", Text("Tutorial Text"));
        player.transform.position = new Vector3(0f, 0f, 45f);
        Play.Wait(0.5f);
        Assert.True(tutorial.IsEmpty());
        // Crossing z 45 removes the practice spawner and its fish and shows the arrow toward the
        // arena.
        Assert.Null(Play.Find<EnemySpawner>());
        Assert.Null(GameObject.Find("Tutorial Fish(Clone)"));
        Assert.NotNull(GameObject.Find("Tutorial Arrow"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ATutorialClearedWhileItsPromptTurnsGreenLetsLaterPromptsPassInWhite()
    {
        Player player = Level();
        TutorialTaskManager tutorial = Play.Find<TutorialTaskManager>();
        Play.Wait(1.2f);
        Play.Do("move 0 1");
        // A 0.3 s move completes the move prompt, which turns green.
        Play.Wait(0.3f);
        Play.Do("move 0 0");
        player.transform.position = new Vector3(0f, 0f, 29f);
        Play.Wait(0.1f);
        player.transform.position = new Vector3(0f, 0f, 45f); // within the second the green prompt waits
        Play.Wait(0.5f);
        Enter(player);
        Play.Wait(0.5f);
        Assert.Equal("Clear the ring!", Text("Tutorial Text"));
        // The later wave prompt shows in white, so the green of the cleared prompt did not carry
        // over.
        Assert.Equal(Color.white, GameObject.Find("Tutorial Text").GetComponent<TMP_Text>().color);
        Play.Wait(6f);
        // After 6 s the timed prompt has passed by itself.
        Assert.True(tutorial.IsEmpty());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void APromptWithABraceBeforeItsControlStillGetsTheControlSprite()
    {
        Play.Boot();
        // Run on a worker thread so that a parse which never returns shows up as a failed 2 s wait
        // instead of a hung test.
        var text = System.Threading.Tasks.Task.Run(() => new TutorialTask("Smile :} and press {0}").GetFullText());
        Assert.True(text.Wait(2000)); // the text is parsed, not looped over for ever
        // Only {0} becomes the sprite tag for index 0; the brace in :} stays as written.
        Assert.Equal("Smile :} and press <sprite=\"Keyboard_sheet_tiled\" index=0>", text.Result);
    }

    [Fact]
    public void TheSoloBodyTurnedNearThePracticeFishStaysShortOfTheClearLine()
    {
        Player player = Level();
        player.transform.position = new Vector3(0f, 0f, 29f);
        Play.Wait(1.5f);
        // This position and heading put the player close to the clear line but short of it.
        player.transform.position = new Vector3(-0.48f, 0f, 36.79f);
        player.transform.rotation = Quaternion.Euler(0f, 318f, 0f);
        Play.Wait(0.5f);
        // The spawner and its fish are still there, so the line was not crossed.
        Assert.NotNull(Play.Find<EnemySpawner>());
        Assert.NotNull(GameObject.Find("Tutorial Fish(Clone)"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AWavesTimedPromptPassesByItself()
    {
        Player player = Level();
        TutorialTaskManager tutorial = Play.Find<TutorialTaskManager>();
        // Passing z 29 and then z 45 quickly skips the practice before the arena.
        player.transform.position = new Vector3(0f, 0f, 29f);
        Play.Wait(0.5f);
        player.transform.position = new Vector3(0f, 0f, 45f);
        Play.Wait(0.5f);
        Enter(player);
        Play.Wait(0.5f);
        Assert.Equal("Clear the ring!", Text("Tutorial Text"));
        Play.Wait(6f); // the manager counts only on frames its action list is empty: every other frame while a prompt shows
        Assert.True(tutorial.IsEmpty());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ThePracticeSpawnerRespawnsItsFishAndTheDummyFiresItsEvents()
    {
        Player player = Level();
        player.transform.position = new Vector3(0f, 0f, 29f);
        Play.Wait(2f);
        Enemy fish = GameObject.Find("Tutorial Fish(Clone)").GetComponent<Enemy>();
        // The practice fish's entry ends at (0, 0, 36).
        Assert.Equal(new Vector3(0f, 0f, 36f), fish.entryLocation);
        fish.OnTakeDamage(new DamageData(100f));
        Play.Wait(0.1f);
        // Single throws unless exactly one living fish of that name exists, so within 0.1 s the
        // spawner has made one new fish and it is not the dead one.
        Enemy next = Object.FindObjectsOfType<Enemy>().Single(e => e.name == "Tutorial Fish(Clone)" && !e.IsDead);
        Assert.NotEqual(fish, next);

        var log = new StringWriter();
        // The engine log is routed into this writer so the dummy's messages can be read back.
        EngineHost.Log = log;
        GameObject dummy = GameObject.Find("Training Dummy");
        // The player stands 1.5 units in front of the dummy along z, within reach of the attacks.
        player.transform.position = dummy.transform.position - new Vector3(0f, 0f, 1.5f);
        for (int i = 0; i < 6; i++)
        {
            Play.Do("attack");
            Play.Wait(0.6f);
        }
        // Of the log lines starting with Dummy, the first three must be one first hit and then two
        // hits.
        Assert.Equal(new[] { "Dummy: first hit", "Dummy: hit", "Dummy: hit" }, log.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("Dummy")).Take(3));
        Play.Wait(1f);
        // A second after the attacks, the dummy is gone.
        Assert.Null(GameObject.Find("Training Dummy"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AQueuedEnemyWaitsForASpawnPointToFree()
    {
        Player player = Level();
        Encounter encounter = Enter(player);
        Play.Wait(0.1f);
        // 0.1 s after the intro, the wave holds two enemies, neither has finished its entry
        // (colliders off), and the wave is not over.
        Assert.Equal(2, encounter.encounterEnemies.Count);
        Assert.False(encounter.IsWaveOver);
        Assert.All(encounter.encounterEnemies, e => Assert.False(e.GetComponent<Collider>().enabled));
        Play.Wait(0.6f);
        // 0.6 s later a third enemy has come in, after the first finished its entry and freed its
        // spawn point.
        Assert.Equal(3, encounter.encounterEnemies.Count);
        Assert.True(encounter.encounterEnemies[0].GetComponent<Collider>().enabled);
        Vector3 third = encounter.encounterEnemies[2].transform.position;
        // The third enemy spawns at x -6, z 82, the point the first one used, and is still up in
        // the water.
        Assert.Equal(new Vector2(-6f, 82f), new Vector2(third.x, third.z));
        Assert.InRange(third.y, 5f, 10f);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void TheComboDecaysOnlyAfterThreeQuietSeconds()
    {
        Player player = Level();
        ComboManager combo = player.GetComponent<ComboManager>();
        // A dealt hit of 8 gives a score of 8, which is rank index 0.
        player.OnDealDamage(new DamageData(8f));
        Play.Wait(2.8f);
        // After 2.8 s with no hits the score has not decayed.
        Assert.Equal(8f, combo.score);
        Assert.Equal(0, combo.scoreIndex);
        Play.Wait(3.5f);
        // After 6.3 s in all, decay has brought 8 down to between 4 and 5, below rank D.
        Assert.InRange(combo.score, 4f, 5f);
        Assert.Equal(-1, combo.scoreIndex);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void TheIntroPlaysOnlyAtTheFirstMeeting()
    {
        Player player = Level();
        Encounter encounter = Enter(player);
        // The lethal hit comes after the intro has been seen.
        player.OnTakeDamage(new DamageData(100f));
        Play.Wait(5.5f);
        WalkIn(player);
        Play.Wait(1.2f);
        // The rerun spawns its wave, but the intro does not pause the game a second time.
        Assert.Equal(2, encounter.encounterEnemies.Count);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(PauseSystem.instance.GetComponentInChildren<PauseSystem>().CutScenePlaying());
        Assert.Empty(EngineHost.Errors);
    }
}
