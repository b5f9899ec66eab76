// The level's way on from the start, along +z: the tutorial (prompts, practice spawner, dummy, clear trigger),
// a checkpoint flag, then the arena (encounter with its trigger, spawn points, waves, checkpoint, dividers,
// intro cutscene), and the screens they use (tutorial prompt, cutscene panel, rating report).
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static PlayerController;

/// <summary>
/// Builds, in code, the level's stretch from the practice area to the arena, with the screens these
/// parts use, by placing objects along +z from the tutorial's prompts at z 30 up to the arena's far
/// wall at z 90.5. Create is the only entry point, and it calls the builders in a fixed order: the
/// cutscene UI and rating report look up HUD objects with GameObject.Find, so those must already
/// exist. The intro cutscene is built before the fight and handed to the encounter. PlayClip is a
/// static handler on Animator.TriggerSet that starts the cutscene sequence. Trigger, Event, Wall
/// and Point are small helpers the builders share.
/// </summary>
public static class Arena
{
    public static void Create()
    {
        Floor();
        CutsceneUi();
        Tutorial();
        Flag(new Vector3(0f, 0f, 52f));
        RatingReport();
        // Cutscene() runs before Fight's body, so the intro object already exists when the
        // encounter's cutsceneObjects field is set.
        Fight(Cutscene());
    }

    // The floor beyond the level's first one, under the flag and the arena.
    static void Floor()
    {
        GameObject floor = Build.Obj("Arena Floor", new Vector3(0f, -1f, 75f), null, typeof(BoxCollider), typeof(MeshRenderer));
        floor.layer = LayerMask.NameToLayer("Ground");
        // The collider is centred on the object at (0, -1, 75), so it spans x -20 to 20 and z 50
        // to 100, from the flag's stretch past the exit divider.
        floor.GetComponent<BoxCollider>().size = new Vector3(40f, 1f, 50f);
        // Build.Add sets SwimHeight by reflection and throws MissingFieldException if
        // GroundProperties has no such field.
        Build.Add<GroundProperties>(floor, ("SwimHeight", 1.5f));
    }

    // The HUD's CutSceneUI gets the cutscene panel (the enemy's name, description, make-up and danger), the
    // tutorial's end arrow and its click sound.
    static void CutsceneUi()
    {
        // GameObject.Find only finds active objects, so the HUD's "Cutscene UI" must already be in
        // the scene and active, or GetComponent fails on null.
        CutSceneUI ui = GameObject.Find("Cutscene UI").GetComponent<CutSceneUI>();
        ui.buttonClickSound = ui.gameObject.AddComponent<AudioSource>();
        ui.buttonClickSound.clip = Build.Clip("Button Click", 0.2f);
        GameObject panel = Build.Ui("Cutscene Panel", ui.gameObject);
        ui.childrensGO = new List<GameObject> { panel };
        // The arrow stands at z 42, just before the tutorial clear trigger at z 45, and stays
        // hidden until something activates it.
        ui.arrow = Build.Obj("Tutorial Arrow", new Vector3(0f, 1f, 42f), null, typeof(MeshRenderer));
        ui.arrow.SetActive(false);
        ui.T_fish = Build.Text("Fish Name", panel);
        ui.T_description = Build.Text("Fish Description", panel);
        ui.T_makeup = Build.Text("Fish Makeup", panel);
        ui.T_danger = Build.Text("Fish Danger", panel);
        ui.I_name = Build.Image("Name Image", panel);
        ui.I_makeup = Build.Image("Makeup Image", panel);
        ui.I_danger = Build.Image("Danger Image", panel);
        ui.I_weakness = Build.Image("Weakness Image", panel);
        // fishType "Basic" matches the encounter's introEnemyTypes entry in Fight, which links
        // this panel text to the arena's intro.
        ui.fishDataMap = new List<CutSceneUI.FishData>
        {
            new CutSceneUI.FishData
            {
                fishType = "Basic", nameText = "Grunt Fish", descriptionText = "Swims straight at you and lunges.",
                makeupText = "Scales, teeth, grudges", dangerText = "Danger: low",
                nameImage = Build.Sprite("Grunt Name"), makeupImage = Build.Sprite("Grunt Makeup"),
                dangerImage = Build.Sprite("Danger Low"), weaknessImage = Build.Sprite("Grunt Weakness")
            }
        };
        // The panel stays hidden until the cutscene's OpenScenePanel shows it.
        panel.SetActive(false);
    }

    // The prompt box that slides in from the left; the practice spawner's prompts and the dummy; the trigger that ends it.
    static void Tutorial()
    {
        GameObject canvas = Build.Ui("Tutorial UI", null);
        GameObject prompt = Build.Ui("Tutorial Prompt", canvas);
        // Both slide fields get these settings: half a second with an overshooting ease.
        var slide = new MoveAnimationControls { duration = 0.5f, easeType = Easing.EaseType.EaseOutBack };
        Build.Add<TutorialTaskManager>(canvas,
            ("textMovingOnScreenControls", slide), ("textMovingOffScreenControls", slide),
            ("tutorialTextBox", Build.Text("Tutorial Text", prompt)), ("tutorialTextRect", prompt.transform),
            ("defaultSprite", Build.Sprite("Prompt Frame")), ("TutorialImage", Build.Image("Tutorial Image", prompt)),
            ("textOffScreenPos", new Vector3(-400f, 300f, 0f)), ("textOnScreenPos", new Vector3(200f, 300f, 0f)));

        // The fish spawns at the point plus spawnOffset, 10 units above z 36, and its entry tree
        // brings it down.
        GameObject spawnPoint = Build.Obj("Practice Spawn Point", new Vector3(0f, 0f, 36f));
        // A 40-wide trigger covers the whole floor width at z 28 to 32, so the player cannot walk
        // past without entering it.
        Build.Add<EnemySpawner>(Trigger("Practice Spawner", new Vector3(0f, 0f, 30f), new Vector3(40f, 4f, 4f)),
            ("enemy", Enemies.Entering("Tutorial Fish")), ("SpawnPosition", spawnPoint), ("spawnOffset", new Vector3(0f, 10f, 0f)),
            ("action", "attack"), ("taskPlayAnimationsOnComplete", true), ("waitBeforePrompting", 1f),
            ("prompts", new[]
            {
                new TutorialMessageControls { message = "Press {0} to attack the fish", image = Build.Sprite("Attack Control") },
                new TutorialMessageControls { message = "Again! {0}", image = Build.Sprite("Attack Control") },
            }),
            ("moveTask", new PlayerTutorialTaskControls("Use {1} to swim", ControlType.Game, ActionType.doing, "move", true, Build.Sprite("Move Control"))));

        GameObject dummy = Build.Obj("Training Dummy", new Vector3(-8f, 0f, 30f), null, typeof(BoxCollider), typeof(MeshRenderer));
        var target = dummy.AddComponent<DestructibleScript>();
        target.health = 5f;
        target.onFirstHitEvents = Event(() => target.DebugPrintMessageEvent("Dummy: first hit"));
        target.onHitEvents = Event(() => target.DebugPrintMessageEvent("Dummy: hit"));
        target.onDeathEvents = Event(() => target.DestroySelf(1f));

        // Spans z 44 to 46, between the practice spawner and the flag at z 52.
        Trigger("Tutorial Clear Trigger", new Vector3(0f, 0f, 45f), new Vector3(40f, 4f, 2f)).AddComponent<TutorialClearTrigger>();
    }

    static void Flag(Vector3 position)
    {
        // The pole is itself a 4 by 4 by 2 trigger; the flag and its raised position are its
        // children.
        GameObject pole = Trigger("Checkpoint Flag", position, new Vector3(4f, 4f, 2f));
        GameObject flag = Build.Obj("Flag", pole, typeof(MeshRenderer));
        // The position is local, 3 units above the pole.
        GameObject up = Build.Obj("Flag Up Position", new Vector3(0f, 3f, 0f), pole);
        Build.Add<CheckpointFlag>(pole, ("flagUpPosition", up.transform), ("flag", flag));
    }

    // The report that slides in when an encounter ends.
    static void RatingReport()
    {
        GameObject canvas = Build.Ui("Rating Report", null);
        Transform hide = Build.Ui("Report Hide Position", canvas).transform;
        // Hidden at x 1200 and shown at x 700: the body slides 500 units.
        hide.localPosition = new Vector3(1200f, 300f, 0f);
        Transform end = Build.Ui("Report End Position", canvas).transform;
        end.localPosition = new Vector3(700f, 300f, 0f);
        GameObject body = Build.Ui("Report Body", canvas);
        // The body starts at the hidden position, so the report is off-screen until an encounter
        // ends.
        body.transform.localPosition = hide.localPosition;
        string[] ranks = { "D", "C", "B", "A", "S" };
        var textures = new Texture[ranks.Length];
        // Index order runs from D at 0 to S at 4, one texture per rank.
        for (int i = 0; i < ranks.Length; i++) textures[i] = new Texture("Rank " + ranks[i]);
        Build.Add<CombatRatingReport>(canvas,
            ("outOffset", 300f), ("slowWeight", 0.5f),
            ("comboRating", Build.Text("Combo Rating", body)), ("damageText", Build.Text("Total Damage", body)),
            ("encounterLenText", Build.Text("Encounter Time", body)), ("encounterNameText", Build.Text("Encounter Name", body)),
            ("bestKrillText", Build.Text("Best Krill", body)),
            ("rankingImage", Build.Ui("Rank Image", body, typeof(RawImage)).GetComponent<RawImage>()),
            ("comboBar", GameObject.Find("ComboRating").GetComponent<ComboBar>()), ("ratingTextures", textures),
            ("krillNames", new[] { "Krillbert", "Sir Krillsalot", "Krillian", "Lil' Shrimpy" }),
            ("reportBody", body), ("endPos", end), ("hidePos", hide));
    }

    // The first basic enemy's intro: a camera of its own and the voice; the host plays the Animator's clip.
    static GameObject Cutscene()
    {
        // The camera is at z 62, the same z as the encounter's Cutscene Look Position.
        GameObject camera = Build.Obj("Cutscene Camera", new Vector3(0f, 4f, 62f), null, typeof(CinemachineVirtualCamera));
        GameObject go = Build.Obj("Basic Intro Cutscene", null, typeof(Animator), typeof(AudioSource));
        Build.Add<CutScenes>(go,
            ("cutsceneVC", camera.GetComponent<CinemachineVirtualCamera>()), ("audioClips", new[] { Build.Clip("Basic Intro Voice", 2f) }),
            ("cameraSideOffset", 2f), ("cameraFwOffset", 6f));
        // Removing before adding keeps a repeated Create from subscribing twice, which would start
        // the sequence twice per trigger.
        Animator.TriggerSet -= PlayClip;
        Animator.TriggerSet += PlayClip;
        return go;
    }

    // The "OnPlayCutScene" clip's animation events, in order: the scene starts and the HUD goes, the camera has a
    // second to swing to the enemy, then the panel opens, time pauses and the voice plays.
    static void PlayClip(Animator animator, string trigger)
    {
        CutScenes scene = animator.GetComponent<CutScenes>();
        // Other triggers, and animators without CutScenes, are ignored.
        if (trigger != "OnPlayCutScene" || !scene) return;
        // The coroutine runs on the CutScenes component, so it stops if that object is disabled or
        // destroyed.
        scene.StartCoroutine(Clip(scene));
    }

    static IEnumerator Clip(CutScenes scene)
    {
        scene.SetCutScenePlaying();
        scene.PlayHUDOff();
        yield return new WaitForSeconds(1f);
        scene.OpenScenePanel();
        scene.PauseScene();
        scene.PlaySequentialClips();
    }

    // The arena: walking in starts two waves of basic enemies on two spawn points (the first wave's third
    // enemy waits for a free one); its checkpoint lies outside the trigger, before the entrance.
    static void Fight(GameObject cutscene)
    {
        // z 55 lies before the entrance divider (59.5) and outside the encounter trigger, which
        // starts at z 60.
        Transform checkpoint = Build.Obj("Arena Checkpoint", new Vector3(0f, 0f, 55f)).transform;
        GameObject holder = Build.Obj("Arena Dividers");
        Dividers dividers = Build.Add<Dividers>(holder, ("riseHeight", 10f), ("riseSpeed", 0.5f),
            ("dividerObjects", new[] { Wall("Entrance Divider", 59.5f, holder), Wall("Exit Divider", 90.5f, holder) }));

        // The same prefab component is listed three times in the first wave; each entry is a
        // separate spawn of one kind.
        Enemy basic = Enemies.Entering("Basic Enemy").GetComponent<Enemy>();
        var first = new EncounterWave
        {
            encounterEnemies = new List<Enemy> { basic, basic, basic },
            playerTutorialTasks = new List<PlayerTutorialTaskControls>(),
            timedPrompts = new List<TimedPromptTaskControls> { new TimedPromptTaskControls { text = "Clear the ring!", duration = 3f } },
            maxEncounterWeight = 3, closeEncounterWeight = 2
        };
        var second = new EncounterWave
        {
            encounterEnemies = new List<Enemy> { basic },
            playerTutorialTasks = new List<PlayerTutorialTaskControls>
            {
                new PlayerTutorialTaskControls("Press {2} to dodge its lunge", ControlType.Game, ActionType.done, "dodge", true, Build.Sprite("Dodge Control"))
            },
            timedPrompts = new List<TimedPromptTaskControls>()
        };
        // A 30 by 30 box centred at z 75 spans x -15 to 15 and z 60 to 90, so both dividers sit
        // half a unit outside its edges.
        Encounter encounter = Build.Add<Encounter>(Trigger("Arena Encounter", new Vector3(0f, 0f, 75f), new Vector3(30f, 4f, 30f)),
            ("encounterNames", new[] { "The Kelp Ring" }), ("checkpointPosition", checkpoint),
            ("enemySpawnPositions", new[] { Point(-6f), Point(6f) }), ("waves", new[] { first, second }),
            ("cutsceneObjects", new[] { cutscene }), ("introEnemyTypes", new[] { "Basic" }),
            ("lookPosition", Build.Obj("Cutscene Look Position", new Vector3(0f, 0f, 62f)).transform),
            ("crownSpawnOffset", new Vector3(0f, 2f, 0f)));
        // Listeners run in the order given: Show, then Rise.
        encounter.OnEncounterStartEvents = Event(dividers.Show, dividers.Rise);
        encounter.OnEncounterEndEvents = Event(dividers.Fall);
        encounter.OnPlayerDeathEvents = Event(dividers.Reset);
    }

    // A wall across the arena, sunk its own height below the floor until it rises.
    static GameObject Wall(string name, float z, GameObject parent)
    {
        // The 10-high collider is centred at y -10 and spans y -15 to -5, its full height below
        // the floor; its 30 width matches the encounter trigger.
        GameObject wall = Build.Obj(name, new Vector3(0f, -10f, z), parent, typeof(BoxCollider), typeof(MeshRenderer));
        wall.GetComponent<BoxCollider>().size = new Vector3(30f, 10f, 1f);
        return wall;
    }

    static Transform Point(float x)
    {
        // Both spawn points are at z 82, near the far side of the trigger, 12 units apart.
        return Build.Obj("Spawn Point", new Vector3(x, 0f, 82f)).transform;
    }

    static GameObject Trigger(string name, Vector3 position, Vector3 size)
    {
        GameObject go = Build.Obj(name, position);
        BoxCollider box = go.AddComponent<BoxCollider>();
        // Size is in the object's local units, around its position, so each trigger is centred
        // where it is placed.
        box.isTrigger = true;
        box.size = size;
        return go;
    }

    static UnityEvent Event(params UnityAction[] calls)
    {
        var e = new UnityEvent();
        // Listeners are added in argument order; with no arguments the event has none.
        foreach (UnityAction call in calls) e.AddListener(call);
        return e;
    }
}
