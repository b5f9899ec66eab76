// The constructs the Player spends krill on (cannon, hammer, shield, scissors with its curse, hookshot, twister),
// the hookshot's aim indicator, and the HUD's construct menu and queue.
using UnityEngine;
using UnityEngine.UI;

public static class Constructs
{
    // The Player's construct prefab fields. Each root carries its KrillConstruct (krillCost 40, the default).
    public static void Set(Player player)
    {
        Build.Set(player, "krillCannon", Cannon());
        Build.Set(player, "krillHammer", Hammer());
        Build.Set(player, "krillShield", Shield());
        Build.Set(player, "KrillScissors", Scissors());
        Build.Set(player, "krillHookshot", Construct<KrillHookshot>("Krill Hookshot", ("damage", Hit(2f, 6f)), ("hitClip", Build.Clip("Hookshot Hit", 0.5f))));
        Build.Set(player, "krillTwister", Construct<KrillTwister>("Krill Twister",
            ("duration", 3f), ("rotationsPerSecond", 2f), ("maxHitCount", 3), ("twisterDamage", Hit(1f, 3f)),
            ("scale", new Vector3(3f, 3f, 3f)), ("hitClip", Build.Clip("Twister Hit", 0.3f))));
        Build.Set(player, "testSphere", Build.Asset(() => Build.Obj("Aim Indicator", null, typeof(MeshRenderer))));
    }

    // A construct's hit: the constructs' hits are krill attacks (a scissors curse strikes at once on one).
    static DamageData Hit(float damage, float knockback)
    {
        return new DamageData(damage) { knockbackSpeed = knockback, krillAttack = true };
    }

    // A prefab: a placeholder model with the construct component on its root (the twister keeps an AudioSource).
    static GameObject Construct<T>(string name, params (string, object)[] fields) where T : Component
    {
        return Build.Asset(() =>
        {
            GameObject go = Build.Obj(name, null, typeof(MeshRenderer));
            if (typeof(T) == typeof(KrillTwister)) go.AddComponent<AudioSource>();
            Build.Add<T>(go, fields);
            return go;
        });
    }

    // The cannon tilts up, fires its shot 2 u out; the shot flies up and back for halfwayTime each way,
    // then blasts a 5 u radius where it started while its ground marker keeps its place.
    static GameObject Cannon()
    {
        GameObject shot = Build.Asset(() =>
        {
            GameObject go = Build.Obj("Cannon Shot", null, typeof(MeshRenderer));
            GameObject marker = Build.Obj("Impact Signifier", go, typeof(SpriteRenderer));
            Build.Add<CannonShot>(go, ("impactSignifier", marker.GetComponent<SpriteRenderer>()), ("impactClip", Build.Clip("Cannon Impact", 1f)));
            return go;
        });
        return Construct<KrillCannon>("Krill Cannon", ("halfwayTime", 0.75f), ("shotDamage", Hit(5f, 10f)),
            ("cannonShot", shot), ("shootClip", Build.Clip("Cannon Shoot", 0.5f)));
    }

    // KrillHammer sits on a child and, when done, destroys its parent: the construct's own root (the
    // spawner parents the root to the Player). The box it slams is 3 u out on the swinging head.
    static GameObject Hammer()
    {
        return Build.Asset(() =>
        {
            GameObject root = Build.Obj("Krill Hammer", null, typeof(KrillConstruct));
            GameObject landing = Build.Obj("Landing Space", new Vector3(0f, -0.5f, 3f), root, typeof(SpriteRenderer));
            landing.SetActive(false);
            Build.Add<KrillHammer>(Build.Obj("Hammer", root, typeof(MeshRenderer)),
                ("damage", Hit(4f, 8f)), ("landingSpace", landing), ("hitClip", Build.Clip("Hammer Slam", 0.5f)));
            return root;
        });
    }

    // The shield borrows the swarm (FillWithKrill) into the voxels of its cube (DisplayVoxelMesh). No fill shader:
    // its source is not here, and without one FillWithKrill leaves the borrowed krill where they are.
    static GameObject Shield()
    {
        VoxelMesh cube = Systems.CubeVoxels(1.5f);
        return Build.Asset(() =>
        {
            GameObject go = Build.Obj("Krill Shield", null, typeof(KrillShield), typeof(FillWithKrill));
            Build.Add<DisplayVoxelMesh>(go, ("voxelMesh", cube));
            return go;
        });
    }

    // Two blades on pivots open, then snap shut 1 u in front of the player; a hit leaves a curse over the enemy.
    static GameObject Scissors()
    {
        Material blade = Build.Material("Scissors Blade").Declare("_Color", Color.white).Declare("_Intensity", 0f);
        KrillScissorsCurse curse = Build.Asset(() =>
        {
            GameObject go = Build.Obj("Scissors Curse", null, typeof(AudioSource));
            GameObject main = Build.Obj("Curse Blades", go);
            main.SetActive(false);
            var (p1, b1) = Blade(main, blade, 0.5f);
            var (p2, b2) = Blade(main, blade, 0.5f);
            return Build.Add<KrillScissorsCurse>(go,
                ("levelColors", new[] { Color.white, Color.yellow, new Color(1f, 0.5f, 0f), Color.red }),
                ("scissorAppearSound", Build.Clip("Curse Appear", 0.5f)), ("scissorHit", Build.Clip("Curse Hit", 0.5f)),
                ("audioSource", go.GetComponent<AudioSource>()), ("targetingPos", go),
                ("mainOffset", main.transform), ("bladeOffset1", p1), ("bladeOffset2", p2), ("blade1", b1), ("blade2", b2),
                ("damage", new DamageData(3f)), ("hitbox", new Vector3(2f, 3f, 2f)));
        });
        return Build.Asset(() =>
        {
            GameObject go = Build.Obj("Krill Scissors");
            var (p1, b1) = Blade(go, blade, 1.5f);
            var (p2, b2) = Blade(go, blade, 1.5f);
            return Build.Add<KrillScissors>(go,
                ("bladeOffset1", p1), ("bladeOffset2", p2), ("blade1", b1), ("blade2", b2),
                ("damage", new DamageData(2f)), ("bladeHitBox", new Vector3(1f, 1.5f, 3f)),
                ("attackMidPoint", Build.Obj("Attack Mid Point", new Vector3(0f, 0f, 1.5f), go)),
                ("targetRadius", 3f), ("cursePrefab", curse), ("curseOffset", new Vector3(0f, 2f, 0f))).gameObject;
        });
    }

    // A blade pivot and the blade reaching forward from it.
    static (Transform, Transform) Blade(GameObject parent, Material material, float reach)
    {
        GameObject pivot = Build.Obj("Blade Pivot", parent);
        GameObject blade = Build.Obj("Blade", new Vector3(0f, 0f, reach), pivot, typeof(MeshRenderer));
        blade.GetComponent<MeshRenderer>().sharedMaterial = material;
        return (pivot.transform, blade.transform);
    }

    // The menu c_select shows: one button a construct of the current mode, active while the krill pays for it;
    // and the build queue (its presence lets the spawners play the construct sounds; nothing calls its build gauges).
    public static void Menu(GameObject hud, Player player)
    {
        GameObject menu = Build.Ui("Construct Menu", hud);
        GameObject items = Build.Ui("Construct Menu Items", menu);
        var buttons = new Image[3];
        for (int i = 0; i < 3; i++) buttons[i] = Build.Image("Construct Button " + (i + 1), items);
        ConstructMenuData swarm = Data(player, "Cannon", "krillCannon", "Hammer", "krillHammer", "Shield", "krillShield");
        ConstructMenuData solo = Data(player, "Scissors", "KrillScissors", "Hookshot", "krillHookshot", "Twister", "krillTwister");
        Build.Add<ConstructMenuInputs>(items, ("buttonImages", buttons), ("swarmConstructs", swarm), ("soloConstructs", solo),
            ("swarmKeyboardConstructs", swarm), ("soloKeyboardConstructs", solo));
        items.SetActive(false);
        Build.Add<ConstructMenu>(menu, ("menuItems", items));

        Build.Ui("Construct Queue", hud, typeof(ConstructQueue));
    }

    // Sprites and prefab refs by (name, Player field) pairs.
    static ConstructMenuData Data(Player player, params string[] pairs)
    {
        int n = pairs.Length / 2;
        var data = new ConstructMenuData { activeSprites = new Sprite[n], inertSprites = new Sprite[n], constructRefs = new KrillConstruct[n] };
        for (int i = 0; i < n; i++)
        {
            data.activeSprites[i] = Build.Sprite(pairs[2 * i]);
            data.inertSprites[i] = Build.Sprite(pairs[2 * i] + " Inert");
            data.constructRefs[i] = ((GameObject)Build.Get(player, pairs[2 * i + 1])).GetComponent<KrillConstruct>();
        }
        return data;
    }
}
