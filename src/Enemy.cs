/*
 * Base class for enemies that are driven by a behavior tree and animated by queued ActionSystem
 * actions rather than an animator. Start chooses the entry tree or the main behavior tree and
 * gathers components. CompleteEntry later swaps in the main tree and re-enables the collider.
 * FixedUpdate advances both action lists every step. Once the enemy is dead it only counts down to
 * destruction; otherwise it runs the AI, counts down stun and decays the knockdown meter. Hit
 * handling (OnTakeDamage, OnKnockdown, AddHitStun, PostKnockDown, ApplyKnockback) shares the
 * "stun" blackboard flag, stunTimer, knockdownVal and alreadyKnocked, and queues flashes,
 * knockback and tilts. Start must run before any of these, since it creates the action lists and
 * fetches the collider and rigidbody.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Random = UnityEngine.Random;

using static Easing;
using UnityEngine.Rendering;
using UnityEngine.UI;
// the structure is very similiar so the handling of enemy behaviors in this script is designed to be flexible

public abstract class Enemy : AIAgent, IHittable
{
    #region Enemy Stats
    /// <summary>
    /// Threshold for IsKnockdownReady. FixedUpdate also clamps the decaying knockdownVal into the
    /// range 0 to this value.
    /// </summary>
    [Header("Knockdown State Info")]
    [SerializeField]
    [Tooltip("The maximum value of knockdown for the enemy to enter knockdown state")]
    protected float knockdownMax = 6f;
    #endregion

    #region Enemy Management
    /// <summary>
    /// Set this to the full health in the inspector: Start copies it into maxHealth, and
    /// OnTakeDamage subtracts from it.
    /// </summary>
    public float health;
    public float maxHealth;
    /// <summary>
    /// Length of the death sequence: deathTimer starts from it, and every timing in OnDeath is a
    /// fraction of it.
    /// </summary>
    protected float deathFadeTime = 2f;
    protected GameObject player;
    #endregion
    #region Attacks
    [Header("Attacks")]
    [SerializeField]
    DamageData[] attacks;
    public bool IsDead => isDead;
    #endregion
    #region Behaivor Reservior
    /// <summary>
    /// Counted down in FixedUpdate. When it crosses zero, the "stun" flag is cleared and a
    /// knocked-down enemy wakes up.
    /// </summary>
    public float stunTimer;

    protected bool attacking;
    #endregion
    #region AnimationReservoir
    public EnemyHealthBar bar;
    public Action<Enemy> onDeathAction;
    public Action<Enemy> onHitAction;
    public Action<int> onEntryEnd;
    public Action<DamageData> onDamaged;
    /// <summary>
    /// Look target stored when SetLookPos runs before a tree exists; InitTree applies it once the
    /// blackboard is ready.
    /// </summary>
    Transform lookTowardCutscenePos;
    #endregion
    #region Enemy Model Reference
    [Header("Model Reference")]
    [SerializeField]
    protected Transform enemyModel = null;
    [SerializeField]
    protected Transform eyeModel = null;
    protected Material eyeMaterial = null;
    [SerializeField]
    protected Material enemyMaterial = null;
    [SerializeField]
    protected Material transparentMaterial = null;

    /// <summary>
    /// Separate from audioList, so the actionList.Clear in OnDeath leaves queued audio actions
    /// running.
    /// </summary>
    protected ActionSystem.ActionList actionList;
    protected ActionSystem.ActionList audioList;
    #endregion
    #region VFX Reference
    [Header("VFX References")]
    [SerializeField]
    protected GameObject stunHitPrefab = null;
    [SerializeField]
    protected GameObject knockdownStunDisplay = null;
    [Tooltip("Specifies the location of the upcoming attack")]
    [SerializeField]
    protected Transform attackPredictionSpawn = null;
    [SerializeField]
    protected GameObject attackTellPrefab = null;
    #endregion
    #region On Entry Data
    [Header("On Entry Data")]
    [SerializeField]
    private BehaviorTreeReference entryTree;
    [HideInInspector]
    public int entryIndex;
    [HideInInspector]
    public Vector3 entryLocation;
    protected bool inEntry = false;
    #endregion
    public LayerMask mask;
    protected bool adjustedDrive = false;
    #region Death Variables
    [Header("Death Variables")]
    protected bool isDead = false;
    float deathTimer;
    #endregion
    #region Knockdown Variables
    /// <summary>
    /// IsKnockedDown needs both the meter at its threshold and OnKnockdown having set
    /// alreadyKnocked.
    /// </summary>
    public bool IsKnockdownReady => knockdownVal >= knockdownMax;
    public bool IsKnockedDown => IsKnockdownReady && alreadyKnocked;
    protected float knockdownVal = 0f;
    protected bool alreadyKnocked = false;
    protected VFXCaller hitCaller = null;
    #endregion
    #region Audio
    [Header("Audio")]
    protected AudioSource audioEncounter;
    public AudioSource audioSoundEffects;
    public List<AudioClip> sounds;
    public AudioClip[] attackVoice;
    public AudioClip[] damageVoice;
    public AudioClip[] deathVoice;
    public AudioClip knockdownAudio;
    #endregion

    private Collider enemyCollider;

    private Action<float> OnHitstopChange;

    /// <summary>
    /// Stamps this enemy as sender, so whatever receives the attack can push away from this enemy.
    /// </summary>
    public DamageData GetAttackData(int index = 0)
    {
        var data = attacks[index];
        data.sender = gameObject;
        return data;
    }

    // Start is called before the first frame update
    public virtual void Start()
    {
        // intialize important variables
        maxHealth = health;
        // Fetched before the entry branch below disables it.
        enemyCollider = GetComponent<Collider>();

        // If entry tree exists
        if (entryTree != null)
        {
            InitTree(entryTree);
            // Entry trees start with InEntry true and walk to entryLocation. The collider stays
            // off until CompleteEntry.
            tree.bb.UpdateValue("InEntry", true);
            tree.bb.UpdateValue("MoveTarget", entryLocation);
            inEntry = true;

            // Disable enemy collider for entry phase
            enemyCollider.enabled = false;
        } else
        {
            // Init behavior if entry tree not there
            InitTree(behavior);
        }        

        player = FindAnyObjectByType<Player>().gameObject;
        actionList = new();
        audioList = new();

        rb = GetComponent<Rigidbody>();
        audioEncounter = GetComponent<AudioSource>();
        hitCaller = GetComponentInChildren<VFXCaller>();
        // Physics.IgnoreLayerCollision is global, so this affects every object on these two
        // layers, not just this enemy.
        Physics.IgnoreLayerCollision(7, 11);

        // Renderer.material returns a per-renderer instance, so color shifts touch only this
        // enemy; OnDeath matches renderers against these instances.
        enemyMaterial = enemyModel.GetComponentInChildren<Renderer>().material;
        eyeMaterial = eyeModel.gameObject.GetComponentInChildren<Renderer>().material;
    }
    // All enemies take behaviors
    public override void InitTree(BehaviorTreeReference treeRef)
    {
        // Runs for both the entry tree and the main tree, so each starts with seePlayer and stun
        // false and targets "Player".
        base.InitTree(treeRef);

        //seeing player
        tree.bb.UpdateValue("seePlayer", false);

        //change strategies stuntimer
        tree.bb.UpdateValue("stun", false);

        tree.bb.UpdateValue("Target", "Player");

        if (lookTowardCutscenePos != null)
        {
            SetLookPos(lookTowardCutscenePos);
        }        
    }

    /// <summary>
    /// Counts down with GetTimeStep and destroys the object once the timer is used up. With
    /// deathFadeTime 2, that is after about 2 seconds of steps.
    /// </summary>
    public virtual void DeadUpdate()
    {
        if (deathTimer > 0f)
        {
            deathTimer -= GetTimeStep();
        } else
        {
            Destroy(gameObject);
        }
    }

    public virtual void FixedUpdate()
    {
        // Runs before the death check, so the death animation queued in OnDeath keeps playing
        // while DeadUpdate counts down.
        actionList.Update(GetTimeStep());
        audioList.Update(GetTimeStep());
        if (isDead)
        {
            DeadUpdate();
            return;
        }

        UpdateAIBehavior();



        // The meter decays only in the else branch, so knockdownVal holds its value while stunned.
        // Without hits, a full meter of 6 drains in 6 seconds.
        if (stunTimer > 0)
        {
            stunTimer -= Time.deltaTime;

            // if the stun timer exceeds, continue chasing the player when the stun timer is so
            if (stunTimer <= 0)
            {
                tree.bb.UpdateValue("stun", false);

                // Wake-up: clears the meter and the Knockdown-group flop rotations, turns the
                // model upright over 0.1 s, and resets alreadyKnocked so the hurt flash works
                // again.
                if (IsKnockedDown)
                {
                    knockdownVal = 0;
                    actionList.ClearGroup(ActionSystem.ActionGroup.Knockdown);

                    var rot = enemyModel.transform.rotation.eulerAngles;
                    rot.z = 0;
                    rot.x = 0;
                    actionList.Add(new ActionSystem.Rotate(Vector3.zero,
                        enemyModel.gameObject, 0.1f, 0f, ActionSystem.ActionGroup.NoGroup));

                    alreadyKnocked = false;
                    OnWakeUp();
                }
            }
        }
        else if (knockdownVal > 0)
        {
            knockdownVal -= Time.deltaTime;
            knockdownVal = Mathf.Clamp(knockdownVal, 0, knockdownMax);
        }
    }
    // global attack related function that will be responsible for generating attack probabilities
    public virtual bool MoveTowardsPlayer() { return false; }

    /// <summary>
    /// Base attacks only mark attacking; AttackEnd clears the mark. Subclasses supply the actual
    /// attack.
    /// </summary>
    public virtual bool Attack()
    {
        attacking = true;
        return true;
    }

    public virtual bool Attack2()
    {
        attacking = true;
        return true;
    }

    public virtual bool Attack3()
    {
        attacking = true;
        return true;
    }

    public virtual bool Attack4()
    {
        attacking = true;
        return true;
    }

    public virtual void AttackEnd()
    {
        attacking = false;        
    }

    /// <summary>
    /// dirToPlayer points from the player to the enemy, hence the negation. The flattened turn is
    /// capped at 5 radians per second, so a half turn takes about 0.63 s. Returns false on every
    /// call.
    /// </summary>
    public virtual bool Aim()
    {
        var dirToPlayer = transform.position - player.transform.position;
        dirToPlayer.y = 0;
        dirToPlayer.Normalize();
        Vector3 rotate;

        rotate = Vector3.RotateTowards(transform.forward, -dirToPlayer, 5 * Time.deltaTime, 0f);
        transform.rotation = Quaternion.LookRotation(rotate);
        return false;
    }
    public virtual void AimCancel() { }

    public virtual bool Look()
    {

        var dirToPlayer = transform.position - player.transform.position;
        dirToPlayer.y = 0;
        dirToPlayer.Normalize();
        Vector3 rotate;

        rotate = Vector3.RotateTowards(transform.forward, -dirToPlayer, 5 * Time.deltaTime, 0f);
        transform.rotation = Quaternion.LookRotation(rotate);
        return false;
    }

    /// <summary>
    /// Same capped horizontal turn as Look, toward an arbitrary point.
    /// </summary>
    public virtual bool LookAtPosition(Vector3 position)
    {
        var dirToPosition = transform.position - position;
        dirToPosition.y = 0;
        dirToPosition.Normalize();
        Vector3 rotate;

        rotate = Vector3.RotateTowards(transform.forward, -dirToPosition, 5 * Time.deltaTime, 0f);
        transform.rotation = Quaternion.LookRotation(rotate);
        return false;
    }

    // Death animation sequence with special timings to make the sequence work without addition of an animator
    public virtual void OnDeath(DamageData data)
    {
        // Listeners run before isDead is set, so they still see IsDead as false.
        onDeathAction?.Invoke(this);
        isDead = true;
        deathTimer = deathFadeTime;
        // Clears pending stun, knockback and flash actions so they cannot fight the death
        // animation.
        actionList.Clear();
        float total = deathFadeTime * 0.5f;

        // With deathFadeTime 2, total is 1. The body fade gets 0.95 and 0.5, the eye 0.475 and
        // 0.05, other parts 0.2375 and 0.05, the rise 1.4 and 0.6, and the roll 1 and 0.
        actionList.Add(new ActionSystem.ShiftColor(Color.clear, 0f, enemyMaterial, deathFadeTime * 0.475f,
            total / 2, ActionSystem.ActionGroup.NoGroup));

        // Only the first MeshRenderer under the model has its shadows turned off.
        var renders = enemyModel.GetComponentInChildren<MeshRenderer>();
        renders.shadowCastingMode = ShadowCastingMode.Off;
        // Let go of the shadows on death

        var ts = enemyModel.GetComponentsInChildren<Transform>();
        for (int i = 0; i < ts.Length; i++)
        {
            if (ts[i].GetComponent<Renderer>())
            {
                var mat = ts[i].GetComponent<Renderer>().material;

                // The eye's instance is swapped for its own copy of the transparent material, so
                // the fade touches only this enemy's eye and the eye branch below still matches.
                if (mat == eyeMaterial)
                {
                    eyeMaterial = new Material(transparentMaterial);
                    ts[i].GetComponent<Renderer>().material = eyeMaterial;
                    mat = eyeMaterial;
                }

                // The body material is skipped here because it already has its own fade queued
                // above.
                if (mat != enemyMaterial)
                    if (mat == eyeMaterial)
                    {
                        actionList.Add(new ActionSystem.ShiftColor(Color.clear, 0f, mat, deathFadeTime * 0.2375f,
                            total / 20, ActionSystem.ActionGroup.NoGroup));
                    }
                    else
                    {
                        actionList.Add(new ActionSystem.ShiftColor(Color.clear, 0f, mat, deathFadeTime * 0.11875f,
                            total / 20, ActionSystem.ActionGroup.NoGroup));
                    }
            }
        }



        actionList.Add(new ActionSystem.Move(transform.position + new Vector3(0f, MasterAI.EnemyDeathHeight, 0f), gameObject, deathFadeTime * 0.7f,
            deathFadeTime * 0.3f, ActionSystem.ActionGroup.NoGroup));

        actionList.Add(new ActionSystem.Rotate(new Vector3(0f, 0f, 179f), transform.eulerAngles,
            gameObject, deathFadeTime * 0.5f, 0f, ActionSystem.ActionGroup.NoGroup));

        if (data.sender != null)
        {
            // Launches the corpse directly away from the attacker at 10 units per second.
            rb.velocity = (data.sender.transform.position - transform.position).normalized * -10f;
        }

        // With the collider off, the corpse can no longer be hit or block movement.
        enemyCollider.enabled = false;
    }

    public virtual void OnKnockdown(DamageData data)
    {
        // The sound and stun effect play only on the first knockdown. Repeat calls still restart
        // the stun and the launch.
        if (!alreadyKnocked)
        {
            AudioManager.Instance.PlayOneShot(knockdownAudio, 0.7f);
            Instantiate(stunHitPrefab, transform.position, Quaternion.identity);
        }
        
        // Set before AddHitStun so that call skips the hurt flash and the knockdown tint below is
        // not overwritten.
        alreadyKnocked = true;
        knockdownStunDisplay.SetActive(true);
        AddHitStun(MasterAI.KnockdownTime);

        Vector3 knockbackDir = Vector3.zero;

        if (data.sender != null)
        {
            knockbackDir = data.sender.transform.position - transform.position;
            knockbackDir.y = 0f;
            knockbackDir.Normalize();
        }
        else
        {
            // Without a sender, the push is away from the player, and this direction keeps its
            // vertical part.
            knockbackDir = FindFirstObjectByType<Player>().transform.position - transform.position;
            knockbackDir.Normalize();
        }

        // Speed is distance over time, so the launch covers KnockdownDistance in
        // KnockdownLaunchTime; the minus sign pushes away.
        rb.velocity = knockbackDir * -(MasterAI.KnockdownDistance / MasterAI.KnockdownLaunchTime);

        actionList.Add(new ActionSystem.FreezeBody(gameObject, 0.01f, MasterAI.KnockdownLaunchTime,
            ActionSystem.ActionGroup.NoGroup));

        actionList.Add(new ActionSystem.ShiftColor(MasterAI.KnockdownColor, enemyMaterial, 0.1f,
            0f, ActionSystem.ActionGroup.NoGroup));
        actionList.Add(new ActionSystem.ShiftColor(MasterAI.EnemyStandardColor, enemyMaterial, 0.1f,
            MasterAI.KnockdownTime, ActionSystem.ActionGroup.NoGroup));

        // Tips the model onto its side. These rotations sit in the Knockdown group so wake-up can
        // clear them.
        actionList.Add(new ActionSystem.Rotate(new Vector3(0f, 0f, 90f), enemyModel.gameObject,
            0.1f, 0f, ActionSystem.ActionGroup.Knockdown, true));

        float fullFlop = MasterAI.FlopSpeed;
        // Each flop cycle lasts fullFlop × 5 (1 + 1 + 1 + 2). A launch time of 1 with a flop speed
        // of 0.1 gives 2 cycles.
        var flopCount = Mathf.RoundToInt(MasterAI.KnockdownLaunchTime / (fullFlop * 5f));
        for (int i = 0; i < flopCount; i++)
        {
            actionList.Add(new ActionSystem.Rotate(new Vector3(-45f, 0f, 90f), enemyModel.gameObject,
                fullFlop, 0f, ActionSystem.ActionGroup.Knockdown, true));
            actionList.Add(new ActionSystem.Rotate(new Vector3(0f, 0f, 90f), enemyModel.gameObject,
                fullFlop, 0f, ActionSystem.ActionGroup.Knockdown, true));
            actionList.Add(new ActionSystem.Rotate(new Vector3(45f, 0f, 90f), enemyModel.gameObject,
                fullFlop, 0f, ActionSystem.ActionGroup.Knockdown, true));
            actionList.Add(new ActionSystem.Rotate(new Vector3(0f, 0f, 90f), enemyModel.gameObject,
                fullFlop * 2, 0f, ActionSystem.ActionGroup.Knockdown, true));
        }
    }

    public virtual void OnWakeUp()
    {
        knockdownStunDisplay.SetActive(false);
    }

    public virtual void AddEventToDeathEvents(Action<Enemy> action)
    {
        onDeathAction += action;
    }

    public virtual void OnTakeDamage(DamageData data)
    {
        // Hits on a dead enemy change nothing, including health and the bar.
        if (IsDead)
        {
            // Stay dead in paradise...
            return;
        }

        // Zeroes velocity before any knockback from the same hit is queued.
        Stop();
        onHitAction?.Invoke(this);
        onDamaged?.Invoke(data);
        health -= data.damage;
        if (bar)
        {
            bar.UpdateHealthBar(health, maxHealth, 1f);
        }

        // Added additively, so hitstop does not replace actions already queued.
        actionList.AddAdditive(new ActionSystem.HitStop(gameObject, data.hitstopWeight, data.hitstopLength, 0f,
            ActionSystem.ActionGroup.NoGroup));

    }

    public void PostKnockDown(DamageData data)
    {
        // A stunning hit cancels the idle bob so the knockback and recoil tilt can replace it.
        if (data.hitStun > 0)
        {
            actionList.ClearGroup(ActionSystem.ActionGroup.IdleAnimation);
        }
        ApplyKnockback(data);
        // The recoil tilts back 45° and returns over 0.4 s each, only when not knocked down, so it
        // never interrupts the knockdown flop.
        if (data.hitStun > 0 && !IsKnockedDown)
        {
            actionList.Add(new ActionSystem.LocalMove(Vector3.zero, enemyModel.gameObject, 0.1f, 0f,
                    ActionSystem.ActionGroup.NoGroup));
            actionList.Add(new ActionSystem.Rotate(new Vector3(-45f, 0f, 0f), enemyModel.gameObject,
                0.4f, 0f, ActionSystem.ActionGroup.IdleAnimation, true, Easing.EaseType.SquareRoot));
            actionList.Add(new ActionSystem.Rotate(Vector3.zero, enemyModel.gameObject,
                0.4f, 0f, ActionSystem.ActionGroup.IdleAnimation, true, Easing.EaseType.SquareRoot));
            alreadyKnocked = false;
        }
    }

    public void HitCall(DamageData data)
    {
        // The effect is parented to the enemy and chosen by fromOverkrill. It is loaded from
        // Resources on every knockdown-capable hit.
        if (data.knockdown > 0 && data.canKnockdown)
        {
            // Ok Killed, Knockdown Fusion
            if (data.fromOverkrill)
            {
                var obj = Instantiate(Resources.Load<GameObject>("OKHitKnockdownFX"), transform.position,
                    Quaternion.identity, transform);
            }
            else
            {
                var obj = Instantiate(Resources.Load<GameObject>("HitKnockdownFX"), transform.position,
                    Quaternion.identity, transform);
            }
        }
    }

    // When hitting invisble wall while knockbacking, stop movement
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "InvisibleWall")
        {
            Stop();
        }
    }

    /// <summary>
    /// A positive time cancels attack animations, raises the "stun" flag and overwrites stunTimer
    /// rather than adding to it.
    /// </summary>
    public void AddHitStun(float time)
    {
        if (time > 0f)
        {
            actionList.ClearGroup(ActionSystem.ActionGroup.AttackAnimation);

            tree.bb.UpdateValue("stun", true);
            stunTimer = time;

            Stop();
        }

        // Hurt flash: the hurt color at once, then the standard color after HurtFlashTime.
        if (!alreadyKnocked)
        {
            actionList.Add(new ActionSystem.ShiftColor(MasterAI.EnemyHurtColor, enemyMaterial, 0.001f,
                0f, ActionSystem.ActionGroup.NoGroup));
            actionList.Add(new ActionSystem.ShiftColor(MasterAI.EnemyStandardColor, enemyMaterial, 0.001f,
                MasterAI.HurtFlashTime, ActionSystem.ActionGroup.NoGroup));
        }
    }

    /// <summary>
    /// Pushes away from the sender, or from the player when there is none, at knockbackSpeed for
    /// data.hitStun seconds in the IdleAnimation group.
    /// </summary>
    public void ApplyKnockback(DamageData data)
    {
        Vector3 knockbackDir = Vector3.zero;

        if (data.sender != null)
        {
            knockbackDir = data.sender.transform.position - transform.position;
            knockbackDir.y = 0f;
            knockbackDir.Normalize();
        }
        else
        {
            knockbackDir = FindFirstObjectByType<Player>().transform.position - transform.position;
            knockbackDir.Normalize();
        }
        knockbackDir = -knockbackDir;
        actionList.Add(new ActionSystem.Knockback(gameObject, data.knockbackSpeed, 0f, knockbackDir, data.hitStun, 0f,
           ActionSystem.ActionGroup.IdleAnimation, false, Easing.EaseType.Linear, false));

    }

    /// <summary>
    /// The scale is 1 minus the weight. A weight of 0.8 slows queued actions to 0.2 speed, and a
    /// weight of 1 freezes them until EndHitstop.
    /// </summary>
    public void ApplyHitstop(float hitstopWeight)
    {
        OnHitstopChange?.Invoke(1 - hitstopWeight);
        actionList.TimeScalar = 1 - hitstopWeight;
    }

    public void EndHitstop()
    {
        OnHitstopChange?.Invoke(1);
        actionList.TimeScalar =  1;
        
    }

    public void Stop()
    {
        GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 0f);
    }

    #region Animation Functions
    // Entry Functions

    // Returns true if entry cutscene should finish
    public virtual bool CompleteEntry()
    {
        InitTree(behavior);
        enemyCollider.enabled = true;

        onEntryEnd?.Invoke(entryIndex);

        // After entry, vertical position and all rotation are frozen, so knockback and death
        // pushes stay horizontal. The method always returns true.
        rb.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;

        // Exit the "Cutscene"
        inEntry = false;
        return true;
    }
    protected virtual void SetMaterialColor(Color newColor)
    {
        enemyMaterial.SetVector("_Tint", newColor);
    }

    protected virtual void Idle()
    {
        // A new bob cycle (0.25 + 0.5 + 0.25 s) is queued only when none is pending and the enemy
        // is not stunned.
        if (actionList.IsEmptyOfType(ActionSystem.ActionGroup.IdleAnimation))
        {
            if (stunTimer <= 0)
            {
                var firstMove = new ActionSystem.Move(Vector3.up, 0.1f, new Vector3(0f, 1f, 0f), enemyModel.gameObject, 0.25f, 0f,
                    ActionSystem.ActionGroup.IdleAnimation, true);
                var mainMove = new ActionSystem.Move(transform.position, enemyModel.gameObject, new Vector3(0f, 1f, 0f), 0.5f, 0f,
                    ActionSystem.ActionGroup.IdleAnimation, true);
                var lastMove = new ActionSystem.Move(Vector3.up, 0.1f, new Vector3(0f, 1f, 0f), enemyModel.gameObject, 0.25f, 0f,
                    ActionSystem.ActionGroup.IdleAnimation, true);

                actionList.Add(firstMove);
                actionList.Add(mainMove);
                actionList.Add(lastMove);
            }
        }
    }

    public void SetLookPos(Transform lookAt)
    {
        // Before the tree exists the target is only remembered; InitTree forwards it later.
        if(tree == null || tree.bb == null)
        {
            lookTowardCutscenePos = lookAt;
            return;
        }

        tree.bb.UpdateValue("lookAt", lookAt.position);
        tree.bb.UpdateValue("IsCutsceneTarget", true);
    }

    public void StopLookAt()
    {
        lookTowardCutscenePos = null;
        // Needs the tree to exist, unlike SetLookPos.
        tree.bb.UpdateValue("IsCutsceneTarget", false);
    }

    public void PlayAttackAudio(float delay, float length, float volume = 1f)
    {
        // The voice plays only when AudioManager reports no attack voice playing. The queued
        // action of the given length goes on audioList alongside the clip.
        if (AudioManager.Instance.GetAttacksPlaying() == 0)
        {
            audioList.Add(new ActionSystem.AudioAttackAction(length,
                ActionSystem.ActionGroup.NoGroup));
            // The integer Random.Range excludes its maximum, so any clip in the array can be
            // chosen.
            audioEncounter.clip = attackVoice[Random.Range(0, attackVoice.Length)];
            // As with the damage voice, the volume stays set for the playback.
            audioEncounter.volume = volume;
            audioEncounter.PlayDelayed(delay);

        }
    }

    public void PlayDamageAudio(float delay, float length,  float volume = 1f)
    {
        if (AudioManager.Instance.GetDamagePlaying() == 0)
        {
            audioList.Add(new ActionSystem.AudioDamageAction(length,
                ActionSystem.ActionGroup.NoGroup));
            audioEncounter.clip = damageVoice[Random.Range(0, damageVoice.Length)];
            audioEncounter.volume = volume;
            audioEncounter.PlayDelayed(delay);
        }
            
    }

    public void PlayAttackTell()
    {
        Instantiate(attackTellPrefab, attackPredictionSpawn.transform.position, Quaternion.identity, attackPredictionSpawn);
    }
    #endregion

    internal void Freeze(bool newState = true)
    {
        if(newState)
        {
            // Freezing also zeroes velocity. Unfreezing leaves the enemy still until something
            // moves it.
            tree.Freeze();
            Stop();
        } else
        {
            tree.Unfreeze();
        }

    }
}
