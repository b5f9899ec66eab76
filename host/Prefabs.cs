// The prefabs the scripts load from Resources, built in their plainest working form.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class Prefabs
{
    // The game's audio mixer (exposes "MasterVol", "MusicVol", "SFXVol" in dB) and its groups;
    // scenes give these to SettingsMenu, PlayerAudio and UIAudioManagement.
    public static AudioMixer Mixer;
    public static AudioMixerGroup MasterGroup, MusicGroup, SfxGroup;

    public static void Register()
    {
        RegisterMixer();
        AudioManagerPrefab();
        Build.Prefab("Telemetry", go => Build.Add<TelemetrySystem>(go, ("ExportDataOnDeletion", true)));
        Build.Prefab("MasterAI_Prefab", go => Build.Add<MasterAI>(go, ("hurtFlashTime", 0.1f)));
        Build.Prefab("KrizzorManager", go => Build.Add<KrillScissorsManager>(go, ("scissorPlayTime", 0.15f)));
        DamagePrefabs();
        // A swing meets an enemy straight ahead once, on its sweep: at rest (the frame the sword spawns) the solo
        // blade stays within the player's body, and the swarm's lies off to the front right, clear of the front
        // at 0 and at the wind-backs' +-90 degrees.
        Sword("DamageSwordSolo", new Vector3(0f, 0f, 0.25f), new Vector3(0.5f, 1f, 0.5f), false, "Solo Hit 1", "Solo Hit 2", "Solo Hit 3");
        Sword("DamageSwordSwarm", new Vector3(1.25f, 0f, 2.25f), new Vector3(1f, 1.5f, 3f), true, "Swarm Hit");
        Vfx("SoloSlashVFX", false, 0.5f);
        Vfx("PerfectDodgeVFX", false, 1f);
        Vfx("HitKnockdownFX", false, 1f);
        Vfx("OKHitKnockdownFX", false, 1f);
        Vfx("ImpactVFX", true, 1f);
        Vfx("OKImpactVFX", true, 1f);
        TauntCanvas();
        Crown("ArenaCrown", "Crown", new Color(0.8f, 0.5f, 0.2f), new Color(0.75f, 0.75f, 0.8f),
            new Color(1f, 0.8f, 0.1f), new Color(0.3f, 0.9f, 1f), new Color(0.9f, 0.3f, 1f));
        Crown("ArenaCrownPaper", "Paper Crown", new Color(0.95f, 0.93f, 0.85f));
    }

    static void RegisterMixer()
    {
        Mixer = Build.Asset(() => new AudioMixer("Main Mixer"));
        Mixer.SetFloat("MasterVol", 0f);
        Mixer.SetFloat("MusicVol", 0f);
        Mixer.SetFloat("SFXVol", 0f);
        MasterGroup = Build.Asset(() => new AudioMixerGroup("Master"));
        MusicGroup = Build.Asset(() => new AudioMixerGroup("Music"));
        SfxGroup = Build.Asset(() => new AudioMixerGroup("SFX"));
    }

    // One entry per sound, keyed by clip name; the order fixes the int keys the scripts use
    // (2: HookshotSpawner's failed throw, 12: KrillTwister's looping spin).
    static void AudioManagerPrefab()
    {
        var sources = new List<SerializableAudioSrc>
        {
            Sfx("Placeholder", 0.1f),
            Music("Level Theme", 120f, 1f),
            Sfx("Krill_NotEnoughMeter", 0.5f),
            Sfx("PerfectDodgeSfx", 1f),
            Sfx("Crown Pick Up 3", 1.5f),
            Sfx("Encounter Start", 2f),
            Sfx("Player Death Audio", 2f),
            Sfx("KrieldBlock", 0.5f),
            Sfx("Low Health Pulse", 1f),
            Music("RP05-EatMyDust-JDoe", 90f, 0.6f),
            Music("HD02-BanjoTime-ASmith", 90f, 0.6f),
            Music("GM05-GrittyGuitarBlues-JDoe", 90f, 0.6f),
            Sfx("Krill Twister Spin", 1f, true),
        };
        AudioSrcList list = Build.Asset(() => new AudioSrcList { name = "Sources", sources = sources.ToArray() });
        Build.Prefab("AudioManager", go => Build.Add<AudioManager>(go,
            ("mixer", Mixer), ("srcList", list),
            ("playerVictoryClips", new[] { Build.Clip("Victory", 2f) }),
            ("playerComboScoreClips", new[]
            {
                Build.Clip("Combo Stage 1"), Build.Clip("Combo Stage 2"), Build.Clip("Combo Stage 3"),
                Build.Clip("Combo Stage 4"), Build.Clip("Combo Stage 5"),
            })));
    }

    static SerializableAudioSrc Sfx(string name, float seconds, bool loop = false)
    {
        return new SerializableAudioSrc { clip = Build.Clip(name, seconds), group = SfxGroup, playOnAwake = false, loop = loop };
    }

    static SerializableAudioSrc Music(string name, float seconds, float volume)
    {
        return new SerializableAudioSrc { clip = Build.Clip(name, seconds), group = MusicGroup, playOnAwake = false, loop = true, volume = volume };
    }

    // Trigger volumes; their layer is set by the spawning code. They carry no Rigidbody: the
    // Player and enemies they hit have one (a box under the Player joins the Player's body).
    static void DamagePrefabs()
    {
        Build.Prefab("DamageBox", go =>
        {
            go.AddComponent<DamageBox>();
            go.AddComponent<BoxCollider>().isTrigger = true;
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh("Cube");
            MeshRenderer debugMesh = go.AddComponent<MeshRenderer>();
            debugMesh.sharedMaterial = Build.Material("DamageBox Debug");
            debugMesh.enabled = false;
        });
        Build.Prefab("DamageRadius", go =>
        {
            go.AddComponent<DamageRadius>();
            go.AddComponent<CapsuleCollider>().isTrigger = true;
        });
    }

    // The DamageSword sits on a child; its parent field is the prefab root, which it destroys.
    // The solo swing switches its trail on with TrailSet; the swarm sweep never does, so its trail is on.
    static void Sword(string name, Vector3 bladeOffset, Vector3 bladeSize, bool trailOn, params string[] hitClips)
    {
        Build.Prefab(name, go =>
        {
            GameObject blade = Build.Obj("Sword", bladeOffset, go);
            BoxCollider box = blade.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = bladeSize;
            TrailRenderer trail = blade.AddComponent<TrailRenderer>();
            trail.time = 0.2f;
            trail.enabled = trailOn;
            var clips = new AudioClip[hitClips.Length];
            for (int i = 0; i < clips.Length; i++) clips[i] = Build.Clip(hitClips[i], 0.5f);
            Build.Add<DamageSword>(blade, ("parent", go), ("trail", trail), ("hitClip", clips));
        });
    }

    // A one-shot particle effect that removes itself; the impact ones are played through VFXCaller.
    static void Vfx(string name, bool caller, float seconds)
    {
        Build.Prefab(name, go =>
        {
            ParticleSystem ps = go.AddComponent<ParticleSystem>();
            ps.playOnAwake = !caller;
            ps.loop = false;
            ps.duration = seconds;
            if (caller) Build.Add<VFXCaller>(go, ("systems", new[] { ps }));
            Build.Add<Lifetimer>(go, ("maxLifetime", seconds + 1f));
        });
    }

    // SassBubble shows the bubble image and the text for a random taunt, then kills the canvas.
    static void TauntCanvas()
    {
        Build.Prefab("Taunt Canvas", go =>
        {
            go.AddComponent<RectTransform>();
            Image bubble = Build.Image("Bubble", go);
            bubble.enabled = false;
            TextMeshProUGUI text = Build.Text("Sass Text", bubble.gameObject);
            text.enabled = false;
            Build.Add<SassBubble>(go,
                ("sassText", text), ("bubbleObject", bubble.gameObject), ("offset", new Vector3(0f, 2.5f, 0f)),
                ("taunts", new[]
                {
                    new Taunt("Krill 'em all!", 1.5f, 0.5f),
                    new Taunt("Too slow!", 1.2f, 0.4f),
                    new Taunt("We are legion!", 1.5f, 0.5f),
                    new Taunt("Come at us!", 1.2f, 0.4f),
                }),
                ("chatter", Build.Clip("Krill Chatter", 0.5f)));
        });
    }

    // A crown waiting to be picked up; its mesh's material takes the combo-rank colour.
    static void Crown(string name, string material, params Color[] colors)
    {
        Build.Prefab(name, go =>
        {
            GameObject mesh = Build.Obj("Crown Mesh", go, typeof(MeshFilter));
            mesh.GetComponent<MeshFilter>().sharedMesh = new Mesh(material);
            mesh.AddComponent<MeshRenderer>().sharedMaterial = Build.Material(material).Declare("_CrownColor", (Vector4)Color.white);
            Build.Add<ArenaCrown>(go, ("nextCrownOffset", 0.4f), ("crownColors", colors));
        });
    }
}
