// The level scene "Assets/Scenes/Level1.unity", loaded additively over the master scene: ground, music, the player with its HUD, one basic enemy.
using UnityEngine;
using Make = Build;

public static class LevelScene
{
    public static void Build()
    {
        // The floor: its top is at y = -0.5, where the player's unit collider rests when the player stands at the origin.
        GameObject ground = Make.Obj("Ground", new Vector3(0f, -1f, 0f), null, typeof(BoxCollider), typeof(MeshRenderer));
        ground.layer = LayerMask.NameToLayer("Ground");
        ground.GetComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
        Make.Add<GroundProperties>(ground, ("SwimHeight", 1.5f));

        Make.Obj("Level1", null, typeof(Level1));
        Systems.DebugBoxes();
        PlayerRig.Create(Vector3.zero);

        // The basic enemy 4 units in front of the player, facing it.
        GameObject enemy = Object.Instantiate(Enemies.Basic, new Vector3(0f, 0f, 4f), Quaternion.Euler(0f, 180f, 0f));
        enemy.name = "Basic Enemy";
        Systems.Build();
        Arena.Create();
    }
}
