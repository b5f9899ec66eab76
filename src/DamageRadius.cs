/*
 * Spawns an unparented damage trigger at a world point with a capsule of the given radius. Damage,
 * lifetime and hit handling all come from DamageBox.
 */
using UnityEngine;

public class DamageRadius : DamageBox
{

    public static DamageRadius GenerateDamageRadius(DamageData data, Vector3 pos, float radius, float lifetime, LayerMask layer,  bool solo = false)
    {

        DamageRadius radiusBox = Instantiate(Resources.Load<DamageRadius>("DamageRadius"), pos, Quaternion.identity);

        radiusBox.UpdateDamageData(data); 
        // Only the capsule radius changes; its height stays as set in the prefab.
        radiusBox.GetComponent<CapsuleCollider>().radius = radius;
        radiusBox.maxTimeToLive = lifetime;
        radiusBox.timeToLive = lifetime;
        radiusBox.gameObject.layer = layer;
        radiusBox.actionList = new();

        return radiusBox;
    }


}
