// The level's systems and its debug area: camera framing, follow camera and billboard, the action
// test cube, the debug scripts, and the voxel assets made from a placeholder cube mesh.
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Make = Build;

public static class Systems
{
    public static readonly Vector3 DebugArea = new Vector3(30f, 0f, 0f);

    // The box tests force Game control when they start, so the level builds them before the HUD,
    // whose fade-in then holds pause and back after them.
    public static void DebugBoxes()
    {
        Box("Box X", new Vector3(-2f, 0f, 4f), true, '1');
        Box("Box Z", new Vector3(2f, 0f, 4f), false, '2');
    }

    public static void Build()
    {
        GameObject player = GameObject.Find("Player");
        CameraFraming(player);

        // Overlay cameras: one framing the player and the enemy, one copying its view without post effects.
        GameObject follow = At(new Vector3(0f, 12f, -10f), "Follow Camera", typeof(Camera));
        Make.Add<CameraFollow>(follow, ("targets", new List<Transform> { player.transform, Object.FindObjectOfType<Enemy>()?.transform }),
            ("offset", new Vector3(0f, 12f, -10f)));
        GameObject overlay = Make.Obj("Overlay Camera", follow, typeof(Camera));
        Make.Add<CameraIgnorePostProcess>(overlay, ("self", overlay.GetComponent<Camera>()), ("target", follow.GetComponent<Camera>()));
        At(new Vector3(0f, 2f, 3f), "Billboard", typeof(SpriteRenderer), typeof(BillboardScript));

        GameObject cube = At(Vector3.zero, "Action Test Cube", typeof(MeshFilter), typeof(MeshRenderer));
        cube.GetComponent<MeshFilter>().sharedMesh = Cube();
        Make.Add<ActionTestCube>(cube, ("Curve", AnimationCurve.Linear(0f, 0f, 1f, 1f)));

        // The teleport points: the player's start, the debug area, and behind the start.
        var points = new List<Transform>();
        foreach (Vector3 p in new[] { Vector3.zero, DebugArea, new Vector3(0f, 0f, -20f) }) points.Add(Make.Obj("Teleport Point", p).transform);
        Make.Add<TeleportDebugScript>(At(Vector3.zero, "Teleport Debug"), ("positions", points), ("player", player));

        VoxelMesh voxels = CubeVoxels();
        GameObject fill = Make.Asset(() => Make.Obj("Krill Fill"));
        Make.Add<DisplayVoxelMesh>(fill, ("voxelMesh", voxels));
        Make.Add<FillWithKrill>(fill, ("krillCount", 20),
            ("krillComputeShader", Make.Asset(() => new ComputeShader("KrillFill"))));
        Make.Add<KrillFillTest>(At(Vector3.zero, "Krill Fill Test"), ("fillPrefab", fill));

        GameObject voxelizer = At(new Vector3(0f, 1f, 3f), "Voxelizer", typeof(MeshFilter), typeof(MeshRenderer));
        voxelizer.GetComponent<MeshFilter>().sharedMesh = voxels.meshToVoxelize;
        Make.Add<OptVoxelize>(voxelizer, ("resolution", 10));
        Make.Add<Voxelize>(voxelizer, ("voxelHalfSize", 0.25f), ("extraExtent", 0.1f));
        // Its box starts clear of its triangle (an overlap logs every frame).
        Make.Add<TriOverlapTest>(At(Vector3.zero, "Tri Overlap Test"), ("aabbPos", new Vector3(3f, 0f, 0f)));
    }

    // An object in the debug area, placed relative to it.
    static GameObject At(Vector3 offset, string name, params System.Type[] components)
    {
        return Make.Obj(name, DebugArea + offset, null, components);
    }

    // A trigger around the player that puts enemies entering it into the camera's target group.
    static void CameraFraming(GameObject player)
    {
        GameObject group = Make.Obj("Target Group", null, typeof(CinemachineTargetGroup));
        CinemachineVirtualCamera vcam = Object.FindObjectOfType<CinemachineVirtualCamera>();
        vcam.LookAt = group.transform;
        GameObject framing = Make.Obj("Camera Framing", player);
        framing.layer = LayerMask.NameToLayer("Ignore Raycast");
        SphereCollider zone = framing.AddComponent<SphereCollider>();
        zone.isTrigger = true;
        zone.radius = 10f;
        Make.Add<CameraAddTarget>(framing, ("vcam", vcam), ("targets", group));
    }

    // A box that turns the colour of the direction moved along its axis (+x, +z, -x, -z).
    static void Box(string name, Vector3 offset, bool listenX, char id)
    {
        GameObject box = At(offset, name, typeof(MeshFilter), typeof(MeshRenderer));
        box.GetComponent<MeshFilter>().sharedMesh = Cube();
        box.GetComponent<MeshRenderer>().sharedMaterial = Make.Material("Box").Declare("_Color", (Vector4)Color.white);
        Make.Add<BoxTestScript>(box, ("colorArr", new[] { Color.red, Color.green, Color.blue, Color.yellow }),
            ("listenXDir", listenX), ("BoxID", id));
    }

    // The placeholder cube: unit size, centred, 8 corners and 12 triangles.
    public static Mesh Cube(float half = 0.5f)
    {
        var mesh = new Mesh("Cube");
        var v = new Vector3[8];
        for (int i = 0; i < 8; i++) v[i] = new Vector3(((i & 1) * 2 - 1) * half, (((i >> 1) & 1) * 2 - 1) * half, (((i >> 2) & 1) * 2 - 1) * half);
        mesh.vertices = v;
        mesh.triangles = new[] { 0, 2, 3, 0, 3, 1, 4, 5, 7, 4, 7, 6, 0, 1, 5, 0, 5, 4, 2, 6, 7, 2, 7, 3, 0, 4, 6, 0, 6, 2, 1, 3, 7, 1, 7, 5 };
        return mesh;
    }

    // The VoxelMesh asset of the cube, baked as the editor bakes it (its bake log is the editor's, not the game's).
    public static VoxelMesh CubeVoxels(float half = 0.5f)
    {
        VoxelMesh asset = Make.Asset(() => new VoxelMesh { name = "Cube Voxels", meshToVoxelize = Cube(half), viewMaterial = Make.Material("Voxel View") });
        System.IO.TextWriter log = EngineHost.Log;
        EngineHost.Log = null;
        asset.CalculateVoxels();
        EngineHost.Log = log;
        return asset;
    }

    // Hover, click and select sounds on a menu button (a Selectable, as a Button is).
    public static GameObject UiSounds(GameObject button)
    {
        if (!button.GetComponent<Selectable>()) button.AddComponent<Selectable>();
        Make.Add<UIAudioManagement>(button, ("hoverSound", Make.Clip("UI Hover", 0.2f)),
            ("clickSound", Make.Clip("UI Click", 0.2f)), ("mixerGroup", Prefabs.SfxGroup));
        return button;
    }
}
