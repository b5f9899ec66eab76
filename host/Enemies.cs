// The enemy prefabs (not in Resources: the level and encounters place them) and their behaviour tree assets.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static AI.TreeNode.BTNodeClasses;

public static class Enemies
{
    static GameObject[] kinds;
    static GameObject stunHit, attackTell;
    static BehaviorTreeReference entry;

    // Builds the prefabs afresh (the level builds them on first use otherwise).
    public static void Register()
    {
        stunHit = Vfx("Stun Hit VFX");
        attackTell = Vfx("Attack Tell VFX");
        entry = EntryTree();
        kinds = new[] { BuildBasic(), BuildArcher(), BuildFast(), BuildHeavy(), BuildBoss() };
    }

    static GameObject Kind(int i)
    {
        if (kinds == null) Register();
        return kinds[i];
    }

    public static GameObject Basic => Kind(0);
    public static GameObject Archer => Kind(1);
    public static GameObject Fast => Kind(2);
    public static GameObject Heavy => Kind(3);
    public static GameObject Boss => Kind(4);

    // ---- behaviour trees ----

    // Every kind's main tree: a cutscene target faces its mark, a stunned enemy waits, and one that sees
    // the player engages when its ring has room (D_IsTargetOpen), else does `wait` and asks again.
    // The engage subtree's nodes start at index 9.
    static BehaviorTreeReference MainTree(string name, BT_ProxyData wait, params BT_ProxyData[] engage)
    {
        var nodes = new List<BT_ProxyData>
        {
            Node(C_Selector, 1, 3, 5),
            Node(D_IsCutsceneTarget, 2),
            Node(L_LookAt),
            Node(D_Stunned, 4),
            Leaf(L_Wait, ("Timer", 0.5f)),
            Node(D_SeePlayer, 6),
            Node(C_Selector, 7, 8),
            Node(D_IsTargetOpen, 9),
            wait,
        };
        nodes.AddRange(engage);
        return Tree(name, nodes.ToArray());
    }

    // Melee kinds wait their turn circling the player 5 to 8 units out for 2 s.
    static BT_ProxyData Orbit()
    {
        return Leaf(L_OrbitTargetFor, ("Duration", 2f), ("Min Radius", 5f), ("Max Radius", 8f));
    }

    // The basic enemy closes in, turns to the player and lunges.
    public static BehaviorTreeReference BasicTree()
    {
        return MainTree("Basic Enemy Tree", Orbit(),
            Node(C_Sequence, 10, 11, 12, 13),
            Node(L_MoveToPlayer),
            Leaf(L_Look, ("LookTimer", 0.25f)),
            Node(L_Attack),
            Node(L_AttackEnd));
    }

    // The archer aims (warning line), shoots, hops and rests; waiting, it keeps facing the player.
    static BehaviorTreeReference ArcherTree()
    {
        return MainTree("Archer Enemy Tree", Leaf(L_Look, ("LookTimer", 1f)),
            Node(C_Sequence, 10, 11, 12, 13),
            Node(L_Aim),
            Node(L_Attack),
            Node(L_Attack2),
            Leaf(L_Wait, ("Timer", 0.5f)));
    }

    // The sword enemy curves in, then either swings or aims and spins into its dash.
    static BehaviorTreeReference FastTree()
    {
        return MainTree("Fast Enemy Tree", Orbit(),
            Node(C_Sequence, 10, 11, 16),
            Node(L_MoveToPlayer),
            Node(C_Random, 12, 13),
            Node(L_Attack),
            Node(C_Sequence, 14, 15),
            Node(L_Aim),
            Node(L_Attack2),
            Node(L_AttackEnd));
    }

    // The hammer enemy heads for the player for a second, then spins or aims and jump-slams.
    static BehaviorTreeReference HeavyTree()
    {
        return MainTree("Heavy Enemy Tree", Orbit(),
            Node(C_Sequence, 10, 11, 12, 17),
            Node(L_MoveToPlayer),
            Leaf(L_Wait, ("Timer", 1f)),
            Node(C_Random, 13, 14),
            Node(L_Attack),
            Node(C_Sequence, 15, 16),
            Node(L_Aim),
            Node(L_Attack2),
            Node(L_AttackEnd));
    }

    // The boss heads for the player, aims and picks one of its attacks: the spin, the jump, the dash or
    // the triple spin (`power`: OverShark leaves out the single spin and the pause).
    static BehaviorTreeReference BossTree(string name, bool power)
    {
        return power
            ? MainTree(name, Orbit(),
                Node(C_Sequence, 10, 11, 12, 16),
                Node(L_MoveToPlayer), Node(L_Aim),
                Node(C_Random, 13, 14, 15),
                Node(L_Attack2), Node(L_Attack3), Node(L_Attack4),
                Node(L_AttackEnd))
            : MainTree(name, Orbit(),
                Node(C_Sequence, 10, 11, 12, 13, 18),
                Node(L_MoveToPlayer),
                Leaf(L_Wait, ("Timer", 1f)),
                Node(L_Aim),
                Node(C_Random, 14, 15, 16, 17),
                Node(L_Attack), Node(L_Attack2), Node(L_Attack3), Node(L_Attack4),
                Node(L_AttackEnd));
    }

    // An enemy spawned with an entry tree swims to its entry point, then CompleteEntry starts its main tree.
    static BehaviorTreeReference EntryTree()
    {
        return Tree("Enemy Entry Tree", Node(C_Sequence, 1, 2), Node(L_MoveToTarget), Node(L_CompleteEntry));
    }

    // The basic enemy as encounters and the practice spawner bring it in: spawned above its point, it swims down
    // (its entry tree) with its height free until the entry ends.
    public static GameObject Entering(string name)
    {
        return Build.Asset(() =>
        {
            GameObject go = Object.Instantiate(Basic);
            go.name = name;
            go.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
            return go;
        });
    }

    // A tree asset from its proxy list: entry 0 is the root, childrenRef holds list indices.
    public static BehaviorTreeReference Tree(string name, params BT_ProxyData[] nodes)
    {
        return Build.Asset(() =>
        {
            var tree = new BehaviorTreeReference { name = name, MyName = name, proxyTree = new List<BT_ProxyData>() };
            for (int i = 0; i < nodes.Length; i++)
            {
                nodes[i].nodeIndex = i;
                tree.proxyTree.Add(nodes[i]);
            }
            return tree;
        });
    }

    public static BT_ProxyData Node(AI.TreeNode.BTNodeClasses nodeClass, params int[] children)
    {
        var node = new BT_ProxyData { nodeClass = nodeClass };
        node.childrenRef.AddRange(children);
        return node;
    }

    // A leaf with float parameters, in the order its ReadProxyParams reads them.
    public static BT_ProxyData Leaf(AI.TreeNode.BTNodeClasses nodeClass, params (string name, float value)[] parameters)
    {
        var node = new BT_ProxyData { nodeClass = nodeClass, floatParam = new List<float>(), floatParamName = new List<string>() };
        foreach (var (name, value) in parameters)
        {
            node.floatParam.Add(value);
            node.floatParamName.Add(name);
        }
        return node;
    }

    // ---- prefabs ----

    static GameObject BuildBasic()
    {
        return Kind<BasicEnemy>("Basic Enemy", 10f, BasicTree(), TargetRing.RingLayer.Close, new[] { EnemyHit(1f) },
            (go, model) => new (string, object)[] { ("lungeAttackSignifier", Sign("Lunge Signifier", go, new Vector3(0f, -0.45f, 1f))) },
            ("range", 12f), ("speed", 4), ("attackRange", 2f),
            ("attackForce", 3f), ("attackBackForce", 1f), ("attackSpeed", 0.3f), ("anticipationTime", 0.8f));
    }

    // The archer's shot: a trigger on the enemies' hit layer (it passes through enemies) that hurts only the player.
    static GameObject BuildArcher()
    {
        GameObject projectile = Build.Asset(() =>
        {
            GameObject shot = Build.Obj("Archer Projectile", null, typeof(Rigidbody), typeof(MeshRenderer), typeof(Projectile));
            shot.layer = LayerMask.NameToLayer("EnemyHit");
            SphereCollider sphere = shot.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = 0.3f;
            return shot;
        });
        return Kind<ArcherEnemy>("Archer Enemy", 6f, ArcherTree(), TargetRing.RingLayer.Far, new[] { EnemyHit(1f) },
            (go, model) =>
            {
                ParticleSystem charge = Build.Obj("Charge Particles", new Vector3(0f, 0f, 0.6f), go, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
                charge.playOnAwake = false;
                return new (string, object)[]
                {
                    ("firePos", Build.Obj("Fire Pos", new Vector3(0f, 0f, 0.6f), go).transform),
                    ("chargeParticles", charge),
                    ("targetLine", Build.Obj("Aim Line", go, typeof(LineRenderer)).GetComponent<LineRenderer>()),
                };
            },
            ("range", 15f), ("projectile", projectile), ("bulletForce", 10f), ("shootTime", 2f), ("movementForce", 5f),
            ("usingLineSight", true), ("sounds", new[] { Build.Clip("Archer Hum", 2f) }));
    }

    // The sword sits on the model, so it swings and spins with it.
    static GameObject BuildFast()
    {
        return Kind<FastEnemy>("Fast Enemy", 12f, FastTree(), TargetRing.RingLayer.Close, new[] { EnemyHit(1f) },
            (go, model) =>
            {
                GameObject sword = Build.Obj("Sword", new Vector3(0f, 0f, 1.2f), model);
                return new (string, object)[]
                {
                    ("swordOffset", sword.transform), ("trail", Trail(sword)),
                    ("swingAttackSignifier", Sign("Swing Signifier", go, new Vector3(0f, -0.45f, 1f))),
                    ("targetLine", Build.Obj("Spin Sight Line", go, typeof(LineRenderer)).GetComponent<LineRenderer>()),
                    ("audioSoundEffects", Build.Obj("Effects Audio", go, typeof(AudioSource)).GetComponent<AudioSource>()),
                };
            },
            ("range", 12f), ("speed", 5), ("attackRange", 2f), ("attackForce", 3f), ("attackBackForce", 1f),
            ("attackSpeed", 0.2f), ("anticipationTime", 0.6f), ("swordBox", new Vector3(1f, 1f, 2f)),
            ("rotationTrailLength", 0.5f), ("swipeTrailLength", 0.2f), ("rotationSightLength", 8f),
            ("spAttackVoice", Clips("Fast Spin Voice", 2, 1f)), ("revUp", Build.Clip("Fast Rev Up", 1f)));
    }

    static GameObject BuildHeavy()
    {
        return Kind<HeavyEnemy>("Heavy Enemy", 20f, HeavyTree(), TargetRing.RingLayer.Mid, new[] { EnemyHit(2f), EnemyHit(3f) },
            (go, model) => new (string, object)[]
            {
                ("trail", Trail(model)),
                ("spinNotifier", Sign("Spin Notifier", go, new Vector3(0f, -0.45f, 0f))),
                ("landSignifier", Sign("Land Signifier", go, Vector3.zero)),
                ("audioSoundEffects", Build.Obj("Effects Audio", go, typeof(AudioSource)).GetComponent<AudioSource>()),
            },
            ("range", 12f), ("speed", 3), ("attackRange", 3f), ("attackSpeed", 0.5f), ("fly_time", 1f), ("tellTime", 0.3f),
            ("spAttackVoice", Clips("Heavy Slam Voice", 2, 1f)), ("fall", Build.Clip("Heavy Fall", 0.5f)));
    }

    // The boss: maxHealth is set too, since BossHealthHUD may read it before Start copies health into it.
    static GameObject BuildBoss()
    {
        Material overShark = Build.Material("OverShark").Declare("_Tint", MasterAI.EnemyStandardColor).Declare("_Visibility", 1f);
        return Kind<BossEnemy>("Boss Enemy", 30f, BossTree("Boss Enemy Tree", false), TargetRing.RingLayer.Close,
            new[] { EnemyHit(2f), EnemyHit(3f), EnemyHit(2f) },
            (go, model) =>
            {
                // A bigger body than the others; its attack boxes take their size from it.
                go.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 3f);
                // MakeImmune puts the OverShark texture on the third child of the model's first child.
                GameObject body = model.transform.GetChild(0).gameObject;
                Build.Obj("Fin", body);
                Build.Obj("Tail", body);
                Build.Obj("Skin", body, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = Build.Material("Shark Skin");
                AudioSource effects = Build.Obj("Effects Audio", go, typeof(AudioSource)).GetComponent<AudioSource>();
                return new (string, object)[]
                {
                    ("trail", Trail(model)),
                    ("spinNotifier", Sign("Spin Notifier", go, new Vector3(0f, -0.45f, 0f))),
                    ("lungeNotifier", Sign("Lunge Notifier", go, new Vector3(0f, -0.45f, 1f))),
                    ("landSignifier", Sign("Land Signifier", go, Vector3.zero)),
                    ("audioSoundEffects", effects), ("overSharkEncounter", effects),
                };
            },
            ("maxHealth", 30f), ("range", 15f), ("speed", 4), ("attackRange", 3f), ("attackSpeed", 0.5f),
            ("overSharkTex", overShark), ("tellTime", 0.3f), ("trueHealth", 60),
            ("emptyTree", Tree("Boss Empty Tree", Node(C_Sequence))), ("powerTree", BossTree("OverShark Tree", true)),
            ("fly_time", 1f), ("dashTime", 1f), ("moveForce", 20f),
            ("spAttackVoice", Clips("Boss Attack Voice", 2, 1f)), ("fall", Build.Clip("Boss Fall", 0.5f)),
            ("overSharkAudio", Build.Clip("OverShark Roar", 1.5f)));
    }

    // What every kind has: body collider and rigidbody (rotation frozen; CompleteEntry also freezes its
    // height), voice source, model (body, eyes), knockdown stars, tell spawn, hit effect and health bar.
    // `parts` adds the kind's own parts and returns its fields for them; `values` are its other fields.
    static GameObject Kind<T>(string name, float health, BehaviorTreeReference tree, TargetRing.RingLayer ring, DamageData[] attacks,
        System.Func<GameObject, GameObject, (string, object)[]> parts, params (string, object)[] values) where T : Enemy
    {
        Material body = Build.Material(name).Declare("_Tint", MasterAI.EnemyStandardColor).Declare("_Eyes", Color.white).Declare("_Visibility", 1f);
        Material eyes = Build.Material("Enemy Eyes").Declare("_Eyes", Color.white).Declare("_Tint", Color.white).Declare("_Visibility", 1f);
        Material transparent = Build.Material("Enemy Transparent").Declare("_Tint", Color.white).Declare("_Visibility", 1f);

        return Build.Asset(() =>
        {
            var go = new GameObject(name);
            go.layer = LayerMask.NameToLayer("Enemy");
            go.tag = "Enemy";
            go.AddComponent<BoxCollider>().size = Vector3.one;
            go.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
            go.AddComponent<AudioSource>();

            GameObject model = Build.Obj("Model", go);
            Build.Obj("Body", model, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = body;
            GameObject eye = Build.Obj("Eyes", new Vector3(0f, 0.2f, 0.45f), model, typeof(MeshRenderer));
            eye.GetComponent<MeshRenderer>().sharedMaterial = eyes;

            GameObject stars = Build.Obj("Knockdown Stars", new Vector3(0f, 1f, 0f), go, typeof(MeshRenderer));
            stars.SetActive(false);
            GameObject tellSpawn = Build.Obj("Attack Prediction Spawn", new Vector3(0f, 0f, 1f), go);
            GameObject hitVfx = Build.Obj("Hit VFX", go, typeof(ParticleSystem));
            Build.Add<VFXCaller>(hitVfx, ("systems", new[] { hitVfx.GetComponent<ParticleSystem>() }));

            var fields = new List<(string, object)>
            {
                ("health", health), ("attacks", attacks), ("behavior", tree), ("entryTree", entry),
                ("encounterWeight", 1), ("ringLayer", ring), ("avoDist", 2f), ("avoOffset", 1f), ("avoidForce", 2f),
                ("bar", HealthBar(go)), ("enemyModel", model.transform), ("eyeModel", eye.transform),
                ("transparentMaterial", transparent), ("stunHitPrefab", stunHit), ("knockdownStunDisplay", stars),
                ("attackPredictionSpawn", tellSpawn.transform), ("attackTellPrefab", attackTell),
                ("attackVoice", Clips(name + " Attack Voice", 2, 0.6f)),
                ("damageVoice", Clips(name + " Damage Voice", 2, 0.4f)),
                ("deathVoice", Clips(name + " Death Voice", 1, 0.8f)),
                ("knockdownAudio", Build.Clip(name + " Knockdown", 0.5f)),
            };
            fields.AddRange(parts(go, model));
            fields.AddRange(values);
            Build.Add<T>(go, fields.ToArray());
            return go;
        });
    }

    // An enemy's hit on the player: damage with a push, no knockdown (the player has none).
    static DamageData EnemyHit(float damage)
    {
        return new DamageData(damage)
        {
            knockbackSpeed = 8f, hitStun = 0.3f, knockdown = 0f, canKnockdown = false,
            hitstopWeight = 0.3f, hitstopLength = 0.15f, comboScoreValue = 5f
        };
    }

    // A warning sprite, hidden until an attack shows it.
    static SpriteRenderer Sign(string name, GameObject parent, Vector3 position)
    {
        GameObject sign = Build.Obj(name, position, parent, typeof(SpriteRenderer));
        sign.SetActive(false);
        return sign.GetComponent<SpriteRenderer>();
    }

    // A weapon trail on a child of its own (Enemy.Start tints the model's first renderer), off until an attack turns it on.
    static TrailRenderer Trail(GameObject holder)
    {
        TrailRenderer trail = Build.Obj("Trail", holder).AddComponent<TrailRenderer>();
        trail.time = 0.2f;
        trail.enabled = false;
        return trail;
    }

    // The world-space bar above the enemy: child 0 holds the fills and shows only after a hit.
    static EnemyHealthBar HealthBar(GameObject enemy)
    {
        GameObject holder = Build.Ui("Health Bar", enemy);
        GameObject frame = Build.Ui("Bar", holder, typeof(Image));
        frame.SetActive(false);
        Image loss = Build.Image("Loss Highlight", frame);
        Image slide = Build.Image("Fill", frame);
        return Build.Add<EnemyHealthBar>(holder,
            ("slide", slide), ("lossHighlight", loss), ("target", enemy.transform), ("offset", new Vector3(0f, 2f, 0f)));
    }

    // A placeholder effect prefab that removes itself.
    static GameObject Vfx(string name)
    {
        return Build.Asset(() =>
        {
            GameObject go = Build.Obj(name, null, typeof(ParticleSystem));
            Build.Add<Lifetimer>(go, ("maxLifetime", 1f));
            return go;
        });
    }

    static AudioClip[] Clips(string name, int count, float seconds)
    {
        var clips = new AudioClip[count];
        for (int i = 0; i < count; i++) clips[i] = Build.Clip(name + " " + (i + 1), seconds);
        return clips;
    }
}
