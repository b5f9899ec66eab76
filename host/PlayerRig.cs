// The level's Player object (swarm, audio, abilities, model, attack values) and the HUD canvas its scripts find by name.
using System.Collections.Generic;
using AI.Flocking;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the level's Player object and the HUD canvas that goes with it, and lends its swarm
/// builder to the main menu. Create builds the HUD first, then the player's body and its children
/// in a fixed order, then the Player component. After that it sets the Player's fields, adds the
/// swarm, the shield and the audio, and adds the managers that hang off the same object. Fields are
/// set by name through Build.Add and Build.Set, and UI pieces that Player looks up are located with
/// Build.Find. The HUD builders (Hud, ComboRating, Icons, BossBar) are each self-contained and
/// share only the small helpers at the end and the Ranks count.
/// </summary>
public static class PlayerRig
{
    /// <summary>
    /// Number of combo ranks; ComboRating makes this many letter, fill and name images and
    /// RankColors this many colours. ComboRating indexes its five-entry marks array with it, so a
    /// value above 5 throws there.
    /// </summary>
    const int Ranks = 5;

    // The player and its HUD, built into the scene being loaded.
    public static Player Create(Vector3 position)
    {
        // The HUD comes first because SetPlayerValues looks up "Overkrill Text" inside it and
        // Constructs.Menu attaches to it.
        GameObject hud = Hud();
        GameObject go = Build.Obj("Player", position);
        // Game.RegisterLayers makes the Player layer ignore PlayerHit, so the player's own hit
        // boxes pass through this body.
        go.layer = LayerMask.NameToLayer("Player");
        go.tag = "Player";
        // A unit cube centred on the pivot, reaching half a unit above and below it.
        go.AddComponent<BoxCollider>().size = Vector3.one;
        // With rotation frozen, collisions can push the body but never tip it over.
        go.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;

        // Child 0 is the swarm (Player.Start takes its BoidManager from GetChild(0)).
        GameObject spawner = Build.Obj("Kroid Spawner", go);
        // The model is created second, so the spawner stays at child index 0.
        GameObject model = Build.Obj("krill_model_new", go);
        // Declare returns the material, so the chain sets the starting values for overkrill,
        // swarming and damage tint on one shared material.
        Build.Obj("krill_krill", model, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial =
            Build.Material("Krill").Declare("_Overkrill", 0f).Declare("_IsSwarming", 0f).Declare("_DamageMultiply", 1f);
        // A particle system on its own child, played through a VFXCaller that lists just that
        // system.
        GameObject hitVfx = Build.Obj("HitVFX", go, typeof(ParticleSystem));
        Build.Add<VFXCaller>(hitVfx, ("systems", new[] { hitVfx.GetComponent<ParticleSystem>() }));
        Build.Obj("MoveAudio", go, typeof(AudioSource));
        Build.Obj("ActionAudio", go, typeof(AudioSource));
        Build.Obj("EmoteAudio", go, typeof(AudioSource));
        // An empty marker whose transform SetPlayerValues hands to Player as soloAttackPos.
        GameObject attackPos = Build.Obj("Solo Attack Pos", go);
        // The swarm attack's volume, hidden until a swarm swing shows it for 1 s at the stage's size.
        Build.Obj("Swarm Attack Volume", go, typeof(MeshRenderer), typeof(SwarmAttackConstruct)).GetComponent<MeshRenderer>().enabled = false;
        Build.Obj("Crown", new Vector3(0f, 1f, 0f), go, typeof(Crown)); // where won arena crowns stack

        // Added only after every child exists, so the child order above is already fixed when
        // Player later looks it up.
        Player player = go.AddComponent<Player>();
        SetPlayerValues(player, attackPos.transform, hud);
        Constructs.Menu(hud, player);
        // The swarm needs the Player reference, and the shield below needs both the Player and
        // this swarm, so these two calls run in that order.
        BoidManager swarm = Swarm(spawner, player);
        Shield(go, player, swarm);

        AddAudio(go);
        // Six score thresholds are paired with five letters, names and colours; the colours come
        // from RankColors, fading from near-white to orange for solo and to blue for swarm.
        Build.Add<ComboManager>(go,
            ("scoreThresholds", new[] { 5, 15, 30, 50, 75, 100 }),
            ("scoreLetters", new[] { "D", "C", "B", "A", "S" }),
            ("scoreNames", new[] { "Dull", "Cool", "Bold", "Awesome", "Stylish" }),
            ("scoreColorsSolo", RankColors(new Color(1f, 0.55f, 0.1f))),
            ("scoreColorsSwarm", RankColors(new Color(0.3f, 0.7f, 1f))));
        go.AddComponent<CheckpointManager>();
        go.AddComponent<EndLagManager>();
        // Off until a dash turns it on (its OnEnable reads player.Dash, which exists after Player.Start).
        Build.Add<KrillAfterImagePool>(go,
            ("spawnInterval", 0.05f), ("count", 8), ("afterImageColor", new Color(0.3f, 0.7f, 1f)),
            ("afterImageParryColor", new Color(1f, 0.85f, 0.2f)), ("intensity", 2f), ("prefab", AfterImage()))
            .enabled = false;
        go.AddComponent<AutoTargeterNew>();
        return player;
    }

    /// <summary>
    /// Fills Player's serialized fields by name. Each attack array holds one entry per step of a
    /// three-step combo, in swing order.
    /// </summary>
    static void SetPlayerValues(Player player, Transform attackPos, GameObject hud)
    {
        Build.Set(player, "soloAttackPos", attackPos);
        Build.Set(player, "overkrillText", Build.Find(hud, "Overkrill Text"));

        // Three solo swings (two slashes and a spin) and three swarm sweeps; the last hit of each is the strong one.
        Build.Set(player, "soloDamageData", new[] { Hit(1f, 4f, 0.3f, 0.3f, 0.1f), Hit(1f, 4f, 0.3f, 0.3f, 0.1f), Hit(2f, 8f, 0.5f, 0.6f, 0.2f) });
        // The finishing solo swing's hit box is 2 by 3, larger than the 1.5 by 1.5 box of the
        // first two swings.
        Build.Set(player, "soloHitboxScales", new[] { new Vector3(1.5f, 1f, 1.5f), new Vector3(1.5f, 1f, 1.5f), new Vector3(2f, 1f, 3f) });
        Build.Set(player, "soloAttackDurations", new[] { 0.3f, 0.3f, 0.5f });
        // Cooldowns shrink along the combo (0.8, 0.7, 0.5 s), and the swarm's do the same (1, 0.8,
        // 0.6 s).
        Build.Set(player, "soloAttackCooldowns", new[] { 0.8f, 0.7f, 0.5f });
        Build.Set(player, "swarmDamageData", new[] { Hit(1f, 6f, 0.4f, 0.4f, 0.15f), Hit(1f, 6f, 0.4f, 0.4f, 0.15f), Hit(3f, 10f, 0.6f, 0.7f, 0.25f) });
        Build.Set(player, "swarmHitboxScales", new[] { new Vector3(6f, 2f, 6f), new Vector3(6f, 2f, 6f), new Vector3(8f, 2f, 8f) });
        Build.Set(player, "swarmAttackDurations", new[] { 0.45f, 0.45f, 0.7f });
        Build.Set(player, "swarmAttackCooldowns", new[] { 1f, 0.8f, 0.6f });

        // The perfect-dodge stun's hit stop.
        Build.Set(player, "dashStopWeight", 0.8f);
        Build.Set(player, "dashStopLength", 0.4f);
        // Rises from 0 to 1 at the halfway point and falls back to 0 at the end.
        Build.Set(player, "damageVignetteCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f)));
        Build.Set(player, "shieldRefill", Build.Clip("Shield Refill", 0.5f));
        Build.Set(player, "shieldPop", Build.Clip("Shield Pop", 0.5f));
        Build.Set(player, "overkrillOn", Build.Clip("Overkrill On", 1f));

        // Constructs.Set fills the remaining construct-related fields on Player.
        Constructs.Set(player);
    }

    /// <summary>
    /// Builds a DamageData from the damage, then sets the other four values through an object
    /// initializer. Hit(2, 8, 0.5, 0.6, 0.2) gives the solo finisher: 2 damage, knockback speed 8,
    /// 0.5 stun, hitstop weight 0.6 lasting 0.2.
    /// </summary>
    static DamageData Hit(float damage, float knockback, float stun, float hitstopWeight, float hitstopLength)
    {
        return new DamageData(damage)
        {
            knockbackSpeed = knockback, hitStun = stun, hitstopWeight = hitstopWeight, hitstopLength = hitstopLength
        };
    }

    // The swarm on its holder (the player's child 0, or the main menu's demo swarm, which has no Player).
    public static BoidManager Swarm(GameObject spawner, Player player, int size = 30)
    {
        // One material shared through sharedMaterial by every boid model, starting with overkrill
        // off and black emission.
        Material krill = Build.Material("Kroid").Declare("_Overkrill", 0f).Declare("_Emission", Color.black);
        // Player.ToggleOverkrill and the shield recolour each boid's first child's MeshRenderer.
        GameObject boid = Build.Asset(() =>
        {
            GameObject b = Build.Obj("Kroid", null, typeof(Boid));
            // The model is the boid's only child, so it is the first child that the recolouring
            // reaches.
            Build.Obj("Kroid Model", b, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = krill;
            return b;
        });
        // Passing null for player builds the main menu's demo swarm. size defaults to 30 boids,
        // and the flock runs on the CPU path because UseCompute is false.
        return Build.Add<BoidManager>(spawner,
            ("Boid", boid), ("PlayerRef", player), ("SwarmSize", size), ("UseCompute", false),
            ("FOVAngle", 120f), ("CohesionDistance", 3f), ("SeparationDistance", 1f),
            ("SpawnRadius", 2f), ("ArrivalRadius", 2f), ("MaxForce", 5f), ("MaxSpeed", 10f), ("Mass", 1f),
            ("HorizontalWander", true), ("CircleRadius", 1f), ("CircleDistance", 2f),
            ("HorizontalStrength", 1f), ("HorizontalRange", 30), ("VerticalStrength", 1f), ("VerticalRange", 10));
    }

    // The bubble shown around the swarm while its one-hit shield is up.
    static void Shield(GameObject go, Player player, BoidManager swarm)
    {
        // The break VFX is a child of the shield bubble, so it plays where the bubble sits.
        GameObject shield = Build.Obj("Swarm Shield", go, typeof(MeshRenderer));
        GameObject breakVfx = Build.Obj("Shield Break VFX", shield, typeof(ParticleSystem));
        Build.Add<VFXCaller>(breakVfx, ("systems", new[] { breakVfx.GetComponent<ParticleSystem>() }));
        // The bubble's alpha is 0.35 while the shield is up and 0.15 once it is broken.
        Build.Add<SwarmShieldEffect>(shield,
            ("PlayerRef", player), ("BoidManagerRef", swarm), ("BreakVFX", breakVfx.GetComponent<VFXCaller>()),
            ("ShieldMat", Build.Material("Swarm Shield")), ("ActiveAlpha", 0.35f), ("BrokenAlpha", 0.15f),
            ("DisabledPulseSpeed", 4f), ("BreakSeekCoeff", 0.2f));
    }

    static void AddAudio(GameObject go)
    {
        // Clips builds numbered arrays: for example, "Construct Voice" gives 12 clips named
        // "Construct Voice 1" to "Construct Voice 12", each 0.8 s long.
        Build.Add<PlayerAudio>(go,
            ("playerMove", Build.Clip("Player Move", 1f)),
            ("playerSoloAttack", Clips("Solo Attack", 3, 0.3f)),
            ("playerSwarmAttack", Clips("Swarm Attack", 3, 0.4f)),
            ("playerDamaged", Clips("Player Damaged", 2, 0.4f)),
            ("swarmMove", Clips("Swarm Move", 1, 1f)),
            ("swarmDamaged", Clips("Swarm Damaged", 2, 0.4f)),
            ("constructSelect", Clips("Construct Voice", 12, 0.8f)),
            ("swarmDeathReact", Clips("Swarm Death React", 1, 1f)),
            ("overkrillVoice", Clips("Overkrill Voice", 2, 1f)),
            ("solo", Build.Clip("Solo Voice", 0.6f)), ("swarm", Build.Clip("Swarm Voice", 0.6f)),
            ("death", Build.Clip("Player Death", 1.5f)), ("constructOpen", Build.Clip("Construct Open", 0.3f)),
            ("swapSolo", Build.Clip("Swap Solo", 0.3f)), ("swapSwarm", Build.Clip("Swap Swarm", 0.3f)),
            ("dash", Build.Clip("Dash", 0.3f)), ("hitImpact", Build.Clip("Hit Impact", 0.2f)),
            ("swing", Build.Clip("Swing", 0.2f)), ("overkrillFull", Build.Clip("Overkrill Full", 1f)),
            ("error", Build.Clip("Error", 0.3f)), ("playerMixer", Prefabs.SfxGroup));
    }

    /// <summary>
    /// Returns the KrillAfterImage component on the prefab template, which is the type the
    /// after-image pool's prefab field holds.
    /// </summary>
    static KrillAfterImage AfterImage()
    {
        Material ghost = Build.Material("After Image").Declare("_Tint", Color.white).Declare("_Visibility", 0f);
        GameObject prefab = Build.Asset(() =>
        {
            GameObject image = Build.Obj("Krill After Image", null, typeof(KrillAfterImage));
            Build.Obj("After Image Model", image, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = ghost;
            return image;
        });
        return prefab.GetComponent<KrillAfterImage>();
    }

    // ---- the HUD ----

    static GameObject Hud()
    {
        // The Cutscene UI is a separate root whose uiBlock points back at this HUD canvas.
        GameObject hud = Build.Ui("Player HUD", null, typeof(CanvasGroup), typeof(AdjustGameHUD));
        Build.Add<CutSceneUI>(Build.Ui("Cutscene UI", null), ("uiBlock", hud));

        // Health: the front fill drops at once, the delayed one eases after it.
        GameObject health = Build.Ui("Health Bar Background", hud, typeof(Image));
        // Later UI siblings draw on top, so the creation order stacks the front fill over the
        // delayed fill, and both over the background.
        Image hpBackground = Build.Image("HP Fill Background", health);
        Image delayed = Build.Image("Delayed Fill", health);
        Image healthFill = Build.Image("Health Fill", health);
        Build.Image("Player Health Background (1)", hud);

        // The krill gauge: slots, the fill under a mask, and the highlight that drops in fifths. The fill starts at
        // the player's krill, 80 of 160 (KrillGauge.InitDisplay sets only the masks).
        GameObject gauge = Build.Ui("Krill Gauge Background", hud);
        RawImage slots = Build.Ui("Gauge Slots", gauge, typeof(RawImage)).GetComponent<RawImage>();
        GameObject fillMask = Build.Ui("Gauge Fill Mask", gauge, typeof(RectMask2D));
        Image gaugeFill = Build.Image("Gauge Fill", fillMask, 0.5f);
        GameObject slotMask = Build.Ui("Gauge Slot Mask", gauge, typeof(RectMask2D));
        Image highlight = Build.Image("Gauge Highlight", slotMask);
        // The gauge is built before the health UI because PlayerHealthUI takes it as kg.
        KrillGauge krillGauge = Build.Add<KrillGauge>(gauge,
            ("gaugeSlotBG", slots), ("gaugeSlotFill", gaugeFill), ("gaugeFillMask", fillMask.GetComponent<RectMask2D>()),
            ("gaugeSlotMask", slotMask.GetComponent<RectMask2D>()), ("highlightGaugeFill", highlight),
            ("lerpSpeed", 0.2f), ("soloModeColor", new Color(1f, 0.55f, 0.1f)), ("swarmModeColor", new Color(0.3f, 0.7f, 1f)));
        Build.Add<PlayerHealthUI>(health,
            ("healthFill", healthFill), ("delayedFill", delayed), ("HPFillBackground", hpBackground),
            ("kg", krillGauge), ("lerpSpeed", 0.3f));

        // Overkrill meter and its prompt; the swarm shield notice, its fill and border.
        Build.Image("OverkrillNotif", hud, 0f).color = new Color32(254, 255, 185, 255);
        // Starts inactive; Player reaches it through the overkrillText reference found by name in
        // SetPlayerValues.
        Build.Text("Overkrill Text", hud, "OVERKRILL READY").gameObject.SetActive(false);
        Build.Image("ShieldNotif", hud);
        Build.Image("NotifFill", hud);
        Build.Image("x Shield Fill Imagee", hud);

        ComboRating(hud);
        Build.Image("Y Button", hud);
        Build.Image("B Button", hud);
        Build.Image("LB Button", hud);
        Icons(hud, health, gauge);

        GameObject slam = Build.Ui("Text Slam", hud);
        TextMeshProUGUI slamText = Build.Text("Slam Text", slam);
        // Scaled to zero, so nothing shows until the first slam grows it (1.5 scale over 0.15 s,
        // resting 0.8 s, ending over 0.2 s).
        slamText.transform.localScale = Vector3.zero;
        Build.Add<TextSlamManager>(slam, ("textGameObject", slamText.gameObject), ("tmpText", slamText),
            ("Settings", new TextSlamSettings
            {
                largeScale = new Vector3(1.5f, 1.5f, 1.5f), mediumScale = Vector3.one, smallScale = Vector3.zero,
                startDur = 0.15f, restDur = 0.8f, endDur = 0.2f,
                startSlamEaseType = Easing.EaseType.SquareRoot, endSlamEaseType = Easing.EaseType.Linear,
                shakeAmp = 8f, shakeRampDur = 0.1f, shakeDur = 0.3f, shakeDampDur = 0.3f
            }));

        // Starts with the solo label.
        Build.Text("Mode Label", hud, "Mode: Solo").gameObject.AddComponent<ModeLabel>();
        BossBar(hud);
        // Fully transparent until something fades it in.
        Build.Image("DeathBlackout", hud).color = Color.clear;
        return hud;
    }

    // The rank display: one letter, letter fill and name image per rank, only the current one shown.
    static void ComboRating(GameObject hud)
    {
        GameObject rating = Build.Ui("ComboRating", hud);
        var letters = new List<Image>();
        var fills = new List<Image>();
        var names = new List<Image>();
        string[] marks = { "D", "C", "B", "A", "S" };
        // For i = 0 this makes "Letter D", "Letter D Fill" and "Name D"; every image starts
        // hidden.
        for (int i = 0; i < Ranks; i++)
        {
            letters.Add(Hidden(Build.Image("Letter " + marks[i], rating)));
            fills.Add(Hidden(Build.Image("Letter " + marks[i] + " Fill", rating, 0f)));
            names.Add(Hidden(Build.Image("Name " + marks[i], rating)));
        }
        // Only the D fill is re-enabled, so a fresh HUD shows just the empty D fill.
        fills[0].enabled = true;
        // The current letter, fill and name start at the D entries; fill and comboFill both point
        // to the same D fill image.
        Build.Add<ComboBar>(rating,
            ("ratingLetter", letters[0]), ("comboFill", fills[0]), ("ratingName", names[0]), ("fill", fills[0]),
            ("letters", letters), ("lettersFill", fills), ("names", names),
            ("mask", Build.Ui("Combo Mask", rating)),
            ("fillStartPos", Build.Ui("Fill Start", rating).transform), ("fillEndPos", Build.Ui("Fill End", rating).transform),
            ("bgAdjustment", 0.6f), ("lerpSpeed", 0.1f),
            ("ratingLetterSlamControls", Shake(6f)));
    }

    // The solo/swarm icons that cross-fade on a mode swap, and the shakes for hits and a short gauge.
    static void Icons(GameObject hud, GameObject health, GameObject gauge)
    {
        GameObject manager = Build.Ui("Icon Manager", hud);
        GameObject icons = Build.Ui("Player Icons", manager);
        Build.Add<PlayerIconHandler>(manager,
            ("lerpTime", 0.2f),
            ("soloMain", Build.Image("Solo Main", icons)), ("swarmMain", Build.Image("Swarm Main", icons)),
            ("soloSub", Build.Image("Solo Sub", icons)), ("swarmSub", Build.Image("Swarm Sub", icons)),
            ("mainPosition", (RectTransform)Build.Ui("Main Position", manager).transform),
            ("subPosition", (RectTransform)Build.Ui("Sub Position", manager).transform),
            ("health", (RectTransform)health.transform), ("krillGauge", (RectTransform)gauge.transform),
            ("krillGaugeShake", Shake(10f)),
            ("PlayerIcons", (RectTransform)icons.transform), ("playerIconShake", Shake(8f)));
    }

    // The boss's screen bar, hidden until a boss calls it in (Player.OnRespawn hides it through the static).
    static void BossBar(GameObject hud)
    {
        GameObject holder = Build.Ui("Boss Health HUD", hud);
        // The bar sits under a holder that stays active, so BossHealthHUD keeps running while the
        // bar itself is switched off.
        GameObject bar = Build.Ui("Boss Health Bar", holder);
        GameObject frame = Build.Ui("Boss Bar Frame", bar, typeof(Image));
        EnemyHealthBar health = Build.Add<EnemyHealthBar>(bar,
            ("slide", Build.Image("Boss Fill", frame)), ("lossHighlight", Build.Image("Boss Loss Highlight", frame)),
            ("isInWorld", false));
        bar.SetActive(false);
        Build.Add<BossHealthHUD>(holder, ("bossHealthBar", health));
    }

    static UIShakeControls Shake(float amplitude)
    {
        // Only the amplitude varies; every shake lasts 0.4 s in total (0.05 s ramp, 0.15 s steady,
        // 0.2 s damp).
        return new UIShakeControls { shakeAmp = amplitude, rampDur = 0.05f, steadyDur = 0.15f, dampDur = 0.2f };
    }

    /// <summary>
    /// Returns its argument so it can wrap Build.Image inside the list adds.
    /// </summary>
    static Image Hidden(Image image)
    {
        image.enabled = false;
        return image;
    }

    static Color[] RankColors(Color top)
    {
        var colors = new Color[Ranks];
        // t runs from 0.2 to 1, so no rank is pure white. For the solo orange, the D rank is (1,
        // 0.91, 0.82) and the S rank is the full (1, 0.55, 0.1).
        for (int i = 0; i < Ranks; i++) colors[i] = Color.Lerp(Color.white, top, (i + 1) / (float)Ranks);
        return colors;
    }

    static AudioClip[] Clips(string name, int count, float seconds)
    {
        var clips = new AudioClip[count];
        // Numbering starts at 1: Clips("Solo Attack", 3, 0.3f) makes "Solo Attack 1" to "Solo
        // Attack 3". A count of 0 gives an empty array.
        for (int i = 0; i < count; i++) clips[i] = Build.Clip(name + " " + (i + 1), seconds);
        return clips;
    }
}
