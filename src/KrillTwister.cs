/*
 * Krill construct that keeps itself on the player's position and spins as a damaging twister.
 * Update waits assembleTime, then starts a sound and queues maxHitCount evenly spaced damage radii
 * plus a spin lasting duration. From then on it advances those actions, and once the list is empty
 * it stops the sound and destroys itself.
 */
using AI.Flocking;
using UnityEngine;

public class KrillTwister : KrillConstruct
{
    [Tooltip("How long it takes the twister to form")]
    public float assembleTime = 0.25f;
    [Tooltip("How long does the twister last")]
    [SerializeField] private float duration;
    [Tooltip("How fast does the twister spin")]
    [SerializeField] private float rotationsPerSecond;
    /// <summary>
    /// 0 while assembling, 1 once the damage and spin actions are queued.
    /// </summary>
    private int stage = 0;
    [Tooltip("How many times should an enemy be able to be hit by the spin")]
    [SerializeField] private int maxHitCount = 3;

    [SerializeField] private DamageData twisterDamage;
    [SerializeField] private Vector3 scale;
    [SerializeField] private AudioClip spinSFX;
    [SerializeField] private AudioClip hitClip;
    private AudioSource src;
    private BoidManager bm;

    private ActionSystem.ActionList actionList;
    private void Awake()
    {
        actionList = new ActionSystem.ActionList();
    }

    private void Start()
    {
        target = FindObjectOfType<Player>().gameObject;
        src = GetComponent<AudioSource>();
    }

    private void HitCall(IHittable hittable)
    {
        AudioManager.Instance.PlayOneShotSp(hitClip, 1f);
    }

    private void Update()
    {
        // The twister stays centred on the target every frame, in both stages.
        transform.position = target.transform.position;
        if (stage == 0)
        {
            // Decrements the public field itself, so its configured value is used up during
            // assembly.
            assembleTime -= Time.deltaTime;
            if (assembleTime < 0f)
            {
                AudioManager.Instance.PlaySound(12, 0f);
                stage += 1;
                // Example: duration 3 and maxHitCount 3 give three damage radii, each 1 s long,
                // delayed by 0, 1 and 2 s. An enemy can therefore be hit up to three times over
                // the whole duration.
                for (int i = 0; i < maxHitCount; i++)
                {
                    actionList.Add(new ActionSystem.MakeDamageRadius(gameObject, duration / maxHitCount, twisterDamage, Vector3.zero, scale, LayerMask.NameToLayer("PlayerHit"), HitCall, duration / maxHitCount * i, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.Linear));
                }
                actionList.Add(new ActionSystem.RotateUntil(rotationsPerSecond, gameObject, duration, 0, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Cubic));
            }
        }
        else
        {
            // Actions advance only in stage 1. Once every queued action has finished, the sound
            // started at assembly is stopped and the twister is removed.
            actionList.Update(Time.deltaTime);
            if (actionList.IsEmpty)
            {
                AudioManager.Instance.StopSound(12);
                Destroy(gameObject);
            }
        }
    }
}
