/*
 * A player dodge ability. DoAction starts a dash in the move direction (or the facing direction if
 * idle), locks attack and mode swap for the cooldown, makes the player invulnerable and enables
 * after-images. Update holds full dash speed for the dash duration, then eases from the speed
 * multiplier down to 1 over lerpToNormalSpeedTime. After that it restores normal movement and
 * clears invulnerability. StunEnemy fires onPerfectDodge and spawns a short heavy damage box
 * around the player. SpeedChangeEvent reports each eased speed change to static listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using static PlayerController;

public class Dash : PlayerAbility
{
    private Rigidbody rb;
    private KrillAfterImagePool afterImagePool;
    private readonly float duration;
    private readonly float speed, toNormalSpeed;
    private readonly Easing.EaseType ease;
    private readonly float perfectDodgeTime;
    private float curTime;
    private bool dashing;
    private Vector3 pDir;
    private float easedSpeed, oldSpeed;

    private float hitStopLength, hitstopWeight;

    public static event Action<float> SpeedChangeEvent;
    public Action onPerfectDodge;

    public bool IsDashing { get { return dashing; } }
    /// <summary>
    /// True until curTime passes perfectDodgeTime, e.g. with 0.15 a hit 0.1 s into the dash still
    /// counts.
    /// </summary>
    public bool IsInPerfectDodgeWindow { get { return (perfectDodgeTime - curTime) >= 0; } }

    /// <summary>
    /// Dash constructor
    /// </summary>
    /// <param name="_duration">how long to set the player's velocity to the dash velocity</param>
    /// <param name="pRef">player reference</param>
    /// <param name="ct">what control type this should represent</param>
    /// <param name="speedMult">the speed multiplier for the dash velocity</param>
    /// <param name="_ease">the easing equation type to use for the speed change at the end of the dash (dash velocity -> player speed)</param>
    public Dash(float _duration, Player pRef, ControlType ct, float speedMult, float lerpToNormalSpeedTime, float _perfectDodgeTime, float hitstopWeight, float hitstopLength, Easing.EaseType _ease = Easing.EaseType.Linear) : base(_duration + lerpToNormalSpeedTime, pRef, ct, ActionType.done, "dodge")
    {
        rb = pRef.GetComponent<Rigidbody>();
        afterImagePool = pRef.GetComponent<KrillAfterImagePool>();

        speed = speedMult;
        duration = _duration;
        toNormalSpeed = lerpToNormalSpeedTime;
        // Clamped into the full dash span, e.g. 0.5 with a 0.2 s dash and 0.1 s ease-out becomes
        // 0.3.
        perfectDodgeTime = Mathf.Clamp(_perfectDodgeTime, 0f, duration + lerpToNormalSpeedTime);

        hitStopLength = hitstopLength;
        this.hitstopWeight = hitstopWeight;

        ease = _ease;
    }

    public override void DoAction(InputAction.CallbackContext c)
    {
        if (cooldown > 0)
        {
            return;
        }

        pDir = pRef.MoveDir;
        // Flattened so dashes stay horizontal. A zero move direction falls back to the player's
        // facing.
        pDir.y = 0;

        if(pDir == Vector3.zero)
        {
            pDir = pRef.transform.forward;
        }

        PlayerController pc = PlayerController.Instance;
        List<(PlayerController.ControlType, string)> ability_names = new();
        ability_names.Add((ct, "attack"));
        ability_names.Add((ct, "mode_swap"));
        // Attack and mode swap stay locked for the whole cooldown, not just the moving part.
        pc.DisableControls(ability_names, cooldownTime);

        dashing = true;
        curTime = 0;
        cooldown = cooldownTime;

        // Both start equal, so no speed change event fires on the first frame.
        easedSpeed = speed;
        oldSpeed = speed;

        pAudio.PlayDash();
        pRef.isInvulnerable = true;
        afterImagePool.enabled = true;
    }

    public override void Update()
    {
        if (dashing)
        {
            if (curTime <= duration)
            {
                rb.velocity = pDir.normalized * pRef.MaxMoveSpeed * speed;
            }
            else if (curTime <= duration + toNormalSpeed) 
            {
                // t runs from 0 to 1 across the ease-out phase, taking the multiplier from speed
                // to 1. With speed 3 and Linear easing, t = 0.5 gives 2.
                easedSpeed = Easing.Interpolate(ease, (curTime - duration) / toNormalSpeed, speed, 1);
                rb.velocity = pDir.normalized * pRef.MaxMoveSpeed * easedSpeed;
            }
            else
            {
                // Reached once per dash. Clearing dashing stops later frames from re-entering any
                // phase.
                dashing = false;
                pRef.isInvulnerable = false;
                // Velocity is set from the player's desired direction, so input movement resumes
                // at once instead of from a stop.
                rb.velocity = pRef.desiredDirection * pRef.MaxMoveSpeed;
                Vector3 direction = pRef.desiredDirection * pRef.MaxMoveSpeed;
                if(pRef.desiredDirection.magnitude > 0f)
                {
                    pRef.transform.rotation = Quaternion.LookRotation(direction, pRef.transform.up);
                }
                pRef.LastMovementChange();
                afterImagePool.enabled = false;
            
            }

            curTime += Time.deltaTime;
        }
            // Counts down every frame, dash or not, and goes negative. DoAction only checks that
            // it is above zero.
            cooldown -= Time.deltaTime;
            //invokes an event when the speed changes
        if (easedSpeed != oldSpeed)
        {
            SpeedChangeEvent?.Invoke(easedSpeed);
        }
        oldSpeed = easedSpeed;
    }

    public void StunEnemy(DamageData data)
    {
        Enemy e = data.sender.GetComponent<Enemy>();
            onPerfectDodge?.Invoke();

            // A knockdown of float.MaxValue exceeds any threshold. Damage stays at its default
            // zero.
            DamageData dData = new DamageData()
            {
                knockbackDirection = Vector3.zero,
                sender = pRef.gameObject,
                knockdown = float.MaxValue,
                canKnockdown = true,
                comboScoreValue = 3,
                hitstopLength = hitStopLength,
                hitstopWeight = hitstopWeight
            };

            // A 2.5-unit cube on PlayerHit that lasts 0.2 s and is marked heavy, which
            // DamageData's tooltip says pierces super armor.
            DamageBox.GenerateDamageBox(dData, Vector3.zero, pRef.transform, 0.2f, new Vector3(2.5f, 2.5f, 2.5f), LayerMask.NameToLayer("PlayerHit"), true);
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("PerfectDodgeVFX"), pRef.transform.position, Quaternion.identity);
            AudioManager.Instance.PlaySound("PerfectDodgeSfx", 0);
    }

    public override void OnQuit()
    {
        // The event is static and outlives instances, so clearing it drops every subscriber on
        // quit.
        SpeedChangeEvent = null;
    }
}
