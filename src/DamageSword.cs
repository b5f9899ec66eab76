/*
 * A DamageBox variant that loads the swarm or the solo sword prefab under a transform and takes
 * the DamageSword found in its children. It hooks a hit callback that plays a sound, and for solo
 * also spawns a slash effect. Expiry destroys the object held in parent instead of this
 * component's own object, so the surrounding prefab instance is removed.
 */
using ActionSystem;
using Unity.VisualScripting;
using UnityEngine;

public class DamageSword : DamageBox
{
    public GameObject parent;
    public TrailRenderer trail;
    [SerializeField] private AudioClip[] hitClip;

    public static DamageSword GenerateDamageSword(DamageData data, Transform root, float lifetime, LayerMask layer, bool solo = false)
    {
        DamageSword dSword;

        if (!solo)
        {
            dSword = Instantiate(Resources.Load("DamageSwordSwarm"), root, false).GetComponentInChildren<DamageSword>();
        }
        else
        {
            dSword = Instantiate(Resources.Load("DamageSwordSolo"), root, false).GetComponentInChildren<DamageSword>();
        }

        dSword.UpdateDamageData(data);
        dSword.maxTimeToLive = lifetime;
        dSword.timeToLive = lifetime;
        dSword.gameObject.layer = layer;
        dSword.actionList = new();

        if (solo)
        {

            // Subscribed once per generated sword, so each hit fires exactly one of the two
            // callbacks.
            dSword.OnHit += dSword.HitCall;
        }
        else
        {

            dSword.OnHit += dSword.SwarmHitCall;
        }
        
        return dSword;
    }

    protected override void Update()
    {
        if (maxTimeToLive > 0)
        {
            if (timeToLive > 0)
            {
                timeToLive -= Time.deltaTime;
            }
            else
            {
                Destroy(parent);
            }
        }
        actionList.Update(Time.deltaTime);
    }

    public void HitCall(IHittable hit)
    {
       
        Instantiate(Resources.Load<GameObject>("SoloSlashVFX"), transform.position,Quaternion.identity);
        // Integer Random.Range excludes its upper bound, so every index from 0 to Length - 1 can
        // be picked.
        AudioManager.Instance.PlayOneShot(hitClip[Random.Range(0, hitClip.Length)], 1);
 
    }
    public void SwarmHitCall(IHittable hit)
    {
       
        // Swarm hits play the first clip every time.
        AudioManager.Instance.PlayOneShot(hitClip[0], 1);
     
    }
}
