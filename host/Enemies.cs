// The enemy prefabs the level places (not in Resources: no script loads them by name) and their behaviour tree assets.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static AI.TreeNode.BTNodeClasses;

public static class Enemies
{
    static GameObject basic;

    // Builds the prefabs afresh (a new world gets fresh assets; the level builds them on first use otherwise).
    public static void Register()
    {
        basic = BuildBasic();
    }

    // The basic enemy: chases the player in sight, faces it and lunges.
    public static GameObject Basic
    {
        get
        {
            if (basic == null) Register();
            return basic;
        }
    }

    // Selector[D_Stunned(L_Wait), D_SeePlayer(Sequence[L_MoveToPlayer, L_Look, L_Attack, L_AttackEnd])]:
    // a stunned enemy waits; one that sees the player closes in, turns to it and lunges.
    public static BehaviorTreeReference BasicTree()
    {
        return Tree("Basic Enemy Tree",
            Node(C_Selector, 1, 3),
            Node(D_Stunned, 2),
            Node(L_Wait, 0.5f, "Timer"),
            Node(D_SeePlayer, 4),
            Node(C_Sequence, 5, 6, 7, 8),
            Node(L_MoveToPlayer),
            Node(L_Look, 0.25f, "LookTimer"),
            Node(L_Attack),
            Node(L_AttackEnd));
    }

    // The basic enemy as encounters and the practice spawner bring it in: spawned above its point, it swims down
    // (entry tree Sequence[L_MoveToTarget, L_CompleteEntry]) with its height free until the entry ends.
    public static GameObject Entering(string name)
    {
        return Build.Asset(() =>
        {
            GameObject go = Object.Instantiate(Basic);
            go.name = name;
            go.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
            Build.Set(go.GetComponent<Enemy>(), "entryTree",
                Tree("Entry Tree", Node(C_Sequence, 1, 2), Node(L_MoveToTarget), Node(L_CompleteEntry)));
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

    static BT_ProxyData Node(AI.TreeNode.BTNodeClasses nodeClass, params int[] children)
    {
        var node = new BT_ProxyData { nodeClass = nodeClass };
        node.childrenRef.AddRange(children);
        return node;
    }

    // A leaf with one float parameter (L_Wait's timer, L_Look's duration).
    static BT_ProxyData Node(AI.TreeNode.BTNodeClasses nodeClass, float param, string paramName)
    {
        return new BT_ProxyData
        {
            nodeClass = nodeClass,
            floatParam = new List<float> { param },
            floatParamName = new List<string> { paramName }
        };
    }

    static GameObject BuildBasic()
    {
        GameObject stunHit = Vfx("Stun Hit VFX");
        GameObject attackTell = Vfx("Attack Tell VFX");
        Material body = Build.Material("Basic Enemy").Declare("_Tint", MasterAI.EnemyStandardColor).Declare("_Visibility", 1f);
        Material eyes = Build.Material("Enemy Eyes").Declare("_Eyes", Color.white).Declare("_Tint", Color.white).Declare("_Visibility", 1f);
        Material transparent = Build.Material("Enemy Transparent").Declare("_Tint", Color.white).Declare("_Visibility", 1f);

        return Build.Asset(() =>
        {
            var go = new GameObject("Basic Enemy");
            go.layer = LayerMask.NameToLayer("Enemy");
            go.tag = "Enemy";
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = Vector3.one;
            Rigidbody rb = go.AddComponent<Rigidbody>();
            rb.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
            go.AddComponent<AudioSource>();

            GameObject model = Build.Obj("Model", go, typeof(MeshRenderer));
            model.GetComponent<MeshRenderer>().sharedMaterial = body;
            GameObject eye = Build.Obj("Eyes", new Vector3(0f, 0.2f, 0.45f), model, typeof(MeshRenderer));
            eye.GetComponent<MeshRenderer>().sharedMaterial = eyes;

            GameObject signifier = Build.Obj("Lunge Signifier", new Vector3(0f, -0.45f, 1f), go, typeof(SpriteRenderer));
            signifier.GetComponent<SpriteRenderer>().enabled = false;
            signifier.SetActive(false);
            GameObject stars = Build.Obj("Knockdown Stars", new Vector3(0f, 1f, 0f), go, typeof(MeshRenderer));
            stars.SetActive(false);
            GameObject tellSpawn = Build.Obj("Attack Prediction Spawn", new Vector3(0f, 0f, 1f), go);
            GameObject hitVfx = Build.Obj("Hit VFX", go, typeof(ParticleSystem));
            Build.Add<VFXCaller>(hitVfx, ("systems", new[] { hitVfx.GetComponent<ParticleSystem>() }));
            EnemyHealthBar bar = HealthBar(go);

            Build.Add<BasicEnemy>(go,
                ("health", 10f), ("range", 12f), ("speed", 4), ("attackRange", 2f),
                ("attackForce", 3f), ("attackBackForce", 1f), ("attackSpeed", 0.3f), ("anticipationTime", 0.8f),
                ("lungeAttackSignifier", signifier.GetComponent<SpriteRenderer>()),
                ("attacks", new[] { EnemyHit(1f) }),
                ("behavior", BasicTree()),
                ("encounterWeight", 1), ("ringLayer", TargetRing.RingLayer.Close),
                ("avoDist", 2f), ("avoOffset", 1f), ("avoidForce", 2f),
                ("bar", bar),
                ("enemyModel", model.transform), ("eyeModel", eye.transform),
                ("transparentMaterial", transparent),
                ("stunHitPrefab", stunHit), ("knockdownStunDisplay", stars),
                ("attackPredictionSpawn", tellSpawn.transform), ("attackTellPrefab", attackTell),
                ("attackVoice", Clips("Basic Attack Voice", 2, 0.6f)),
                ("damageVoice", Clips("Basic Damage Voice", 2, 0.4f)),
                ("deathVoice", Clips("Basic Death Voice", 1, 0.8f)),
                ("knockdownAudio", Build.Clip("Basic Knockdown", 0.5f)));
            return go;
        });
    }

    // The lunge: 1 damage with a push, no knockdown (the player has none).
    static DamageData EnemyHit(float damage)
    {
        return new DamageData(damage)
        {
            knockbackSpeed = 8f, hitStun = 0.3f, knockdown = 0f, canKnockdown = false,
            hitstopWeight = 0.3f, hitstopLength = 0.15f, comboScoreValue = 5f
        };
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
