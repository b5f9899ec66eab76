/*
 * Runs a three-swing melee combo for whichever control mode the ability was built for. DoAction
 * checks both cooldowns, calls the solo or swarm routine picked in the constructor, locks mode
 * swapping for the swing's length and then advances the stage, which wraps from 2 back to 0. Each
 * swing spawns a DamageSword at attackPos and queues timed move and rotate actions on it, plus a
 * knockback on the player, in the KrillAbility group so a dodge's Cancel can clear them. Update
 * counts the cooldowns down and, once the player has been idle long enough, drops the combo back
 * to the first swing. Stage and the shared swing cooldown are static, so every Attack instance
 * reads and advances the same combo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class Attack : PlayerAbility
{
    /// <summary>
    /// Anchor the sword is spawned under. Its local pose is zeroed before each swing so the tweens
    /// always start from the same place.
    /// </summary>
    private Transform attackPos;
    private Vector3 hitboxOffset;
    /// <summary>
    /// The per-stage lists are indexed by the combo stage, 0 to 2, so each needs at least three
    /// entries.
    /// </summary>
    private List<Vector3> hitboxScales;
    private List<DamageData> damageData;
    private List<float> durations;
    private List<float> cooldownTimes;
    /// <summary>
    /// Static, so a swing from any Attack blocks every other Attack until this counts down. Active
    /// reports whether it is still running.
    /// </summary>
    private static float attackCooldown = 0f;

    /// <summary>
    /// Idle time counted after the cooldown ends. When it reaches resetTime, the combo goes back to
    /// stage 0.
    /// </summary>
    private float resetTimer = 0f;
    private float resetTime = 1f;

    /// <summary>
    /// Shared by all instances and cycled 0, 1, 2, 0 by DoAction.
    /// </summary>
    private static int stage = 0;
    public int Stage => stage;

    public static bool Active => attackCooldown > 0f;

    /// <summary>
    /// Sword of the latest swing, kept so its hitstop subscription can be undone and Cancel can
    /// remove it.
    /// </summary>
    private DamageSword activeSword = null;

    private Action attackFunc;

    /// <summary>
    /// The parameter hides the static stage field, so callers choose the stage explicitly.
    /// </summary>
    public float GetDurationAtStage(int stage)
    {
        return durations[stage];
    }

    public Vector3 GetScaleAtStage(int stage)
    {
        return hitboxScales[stage];
    }

    /// <summary>
    /// The first cooldown entry sets both the base cooldown and the initial reset window. The
    /// control type fixes once whether swings run the solo or the swarm routine.
    /// </summary>
    public Attack(List<float> _cooldownTimes, Player pRef, PlayerController.ControlType c, PlayerController.ActionType a, Transform _attackPos,
        Vector3 _hitboxOffset, List<Vector3> _hitboxScales, List<DamageData> _damageData, List<float> _durations)
        : base(_cooldownTimes[0], pRef, c, a, "attack")
    {
        attackPos = _attackPos;
        hitboxOffset = _hitboxOffset;
        hitboxScales = _hitboxScales;
        damageData = _damageData;
        durations = _durations;

        resetTime = _cooldownTimes[0];
        cooldownTimes = _cooldownTimes;

        if (c == PlayerController.ControlType.Solo) attackFunc = SoloAttack;
        else attackFunc = SwarmAttack;

        // Dodging cancels any swing still in progress; Destroy removes this callback again.
        PlayerController.Instance.AddCallback(c, PlayerController.ActionType.done, "dodge", Cancel);
    }
    /// <summary>
    /// Unhooks the dodge callback and the last sword's hitstop handler so that neither fires after
    /// the ability is gone.
    /// </summary>
    public override void Destroy()
    {
        base.Destroy();
        PlayerController.Instance.RemoveCallback(ct, PlayerController.ActionType.done, "dodge", Cancel);
        if (activeSword is not null) pRef.OnChangeHitstop -= activeSword.SetActionListTimeScalar;
    }

    /// <summary>
    /// Ignores dodges made under the other control mode. It clears the player's queued knockback
    /// and the sword's motions, then destroys the sword's parent object. The TrailSet actions sit
    /// in NoGroup, so these group clears leave them alone.
    /// </summary>
    public void Cancel(InputAction.CallbackContext a)
    {
        if (PlayerController.Instance.ActiveControl != ct) return;
        pRef.actionList.ClearGroup(ActionSystem.ActionGroup.KrillAbility);
        if (activeSword)
        {
            activeSword.ActionList.ClearGroup(ActionSystem.ActionGroup.KrillAbility);
            UnityEngine.Object.Destroy(activeSword.parent);
        }
    }

    /// <summary>
    /// Both cooldowns tick every frame. The reset timer advances only once this ability's cooldown
    /// has run out and its control mode is active. For example, with resetTime 0.8, a player who
    /// waits 0.8 s after a swing ends starts over at swing 1.
    /// </summary>
    public override void Update()
    {
        if (attackCooldown > 0) attackCooldown -= Time.deltaTime;
        cooldown -= Time.deltaTime;

        if (cooldown > 0) return;

        if (PlayerController.Instance.ActiveControl != ct)
        {
            return;
        }

        resetTimer += Time.deltaTime;
        if (resetTimer >= resetTime)
        {
            stage = 0;
            resetTimer = 0f;
        }
    }

    /// <summary>
    /// The mode-swap lock reads durations[stage] before the stage advances, so it matches the swing
    /// that was just started.
    /// </summary>
    public override void DoAction(InputAction.CallbackContext c)
    {
        if (cooldown > 0 || attackCooldown > 0 || pRef.dead) return;

        attackFunc();

        PlayerController.Instance.DisableControls(new() { (ct, "mode_swap") }, durations[stage]);

        stage = (stage + 1) % 3;
    }

    /// <summary>
    /// Both cooldowns are set to the swing's duration, so neither this Attack nor any other can
    /// swing again until it finishes.
    /// </summary>
    private void SoloAttack()
    {
        if (PlayerController.Instance.GetControlType() == PlayerController.ControlType.Swarm) return;
        resetTimer = 0;

        DamageData d = damageData[stage];
        Vector3 s = hitboxScales[stage];
        float duration = durations[stage];

        //attack cooldown
        cooldown = duration;
        attackCooldown = duration;

        //reset time scales with combo so you reset faster (at higher stages)
        resetTime = cooldownTimes[stage];

        d.sender = pRef.gameObject;

        //spawn sword
        attackPos.localPosition = Vector3.zero;
        // Together with the position reset above, this makes each swing's tweens start from the
        // anchor's rest pose rather than from where the previous swing left it.
        attackPos.localRotation = Quaternion.identity;

        DamageSword sword = DamageSword.GenerateDamageSword(d, attackPos, duration, LayerMask.NameToLayer("PlayerHit"), true);

        // The last swing's sword lets go of hitstop before this one takes it.
        if (activeSword is not null) pRef.OnChangeHitstop -= activeSword.SetActionListTimeScalar;
        activeSword = sword;

        // The sword's parent is also straightened before its RotateNoLerp actions take over.
        sword.parent.transform.localRotation = Quaternion.identity;

        // Ties the sword's tween speed to hitstop until the next swing or Destroy lets go of it.
        pRef.OnChangeHitstop += sword.SetActionListTimeScalar;

        //slash 1
        if (stage == 0)
        {
            // Each tween takes an end value, then a start value, then a length and a delay, all as
            // fractions of duration. With duration 0.6, the pull-back runs from 0 to 0.198 s and
            // the thrust from 0.198 to 0.6 s, while the blade turns 0→30° and then 30→-30° in two
            // 0.3 s halves.
            sword.ActionList.Add(new ActionSystem.TrailSet(sword.trail, duration, 0f, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.Linear));
            sword.ActionList.Add(new ActionSystem.LocalMove(new Vector3(0.5f, 0f, -0.5f), new Vector3(0.5f, 0f, 0f), attackPos.gameObject, duration * 0.33f, 0f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            sword.ActionList.Add(new ActionSystem.RotateNoLerp(new Vector3(0f, 30f, 0f), new Vector3(0f, 0f, 0f), sword.parent.gameObject, duration * 0.5f, 0f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            sword.ActionList.Add(new ActionSystem.LocalMove(new Vector3(0.5f, 0f, 2f), new Vector3(0.5f, 0f, -0.5f), attackPos.gameObject, duration * 0.67f, duration * 0.33f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            sword.ActionList.Add(new ActionSystem.RotateNoLerp(new Vector3(0f, -30f, 0f), new Vector3(0f, 30f, 0f), sword.parent.gameObject, duration * 0.5f, duration * 0.5f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            pRef.actionList.Add(new ActionSystem.Knockback(pRef.gameObject, 1f, 0f, pRef.transform.forward, 0.4f, duration * 0.33f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Linear, true));
            pRef.ApplyAttackSlow(duration);
        }
        else if (stage == 1) //slash 2
        {
            // Mirror of the first slash: positions use x = -0.5 and the blade turns 0→-30° and
            // then -30→30°, so the second swing sweeps the other way.
            sword.ActionList.Add(new ActionSystem.TrailSet(sword.trail, duration, 0f, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.Linear));
            pRef.actionList.Add(new ActionSystem.Knockback(pRef.gameObject, 1f, 0f, pRef.transform.forward, 0.4f, duration * 0.33f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Linear, true));
            sword.ActionList.Add(new ActionSystem.LocalMove(new Vector3(-0.5f, 0f, -0.5f), new Vector3(-0.5f, 0f, 0f), attackPos.gameObject, duration * 0.33f, 0f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            sword.ActionList.Add(new ActionSystem.RotateNoLerp(new Vector3(0f, -30f, 0f), new Vector3(0f, 0f, 0f), sword.parent.gameObject, duration * 0.5f, 0f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            sword.ActionList.Add(new ActionSystem.LocalMove(new Vector3(-0.5f, 0f, 2f), new Vector3(-0.5f, 0f, -0.5f), attackPos.gameObject, duration * 0.67f, duration * 0.33f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            sword.ActionList.Add(new ActionSystem.RotateNoLerp(new Vector3(0f, 30f, 0f), new Vector3(0f, -30f, 0f), sword.parent.gameObject, duration * 0.5f, duration * 0.5f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            pRef.ApplyAttackSlow(duration);
        }
        else //spin
        {
            // The spin splits duration into a left swipe in the first quarter, a right swipe in
            // the second and a centre thrust in the second half. With duration 1, the centre
            // pull-back runs 0.5–0.665 s and the thrust to z = 3 runs 0.665–1 s, while the blade
            // turns 0→60° over 0.5–0.75 s and 60→-60° over 0.75–1 s. This knockback uses
            // duration-scaled values where the other stages use a fixed 0.4.
            pRef.actionList.Add(new ActionSystem.Knockback(pRef.gameObject, 1f, 0f, pRef.transform.forward, duration * 0.75f, duration * 0.25f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Linear, true));
            sword.ActionList.Add(new ActionSystem.TrailSet(sword.trail, duration, 0f, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.Linear));
            sword.ActionList.Add(new ActionSystem.LocalMove(new Vector3(-0.5f, 0f, -0.5f), new Vector3(-0.5f, 0f, 0f), attackPos.gameObject, duration * 0.25f * 0.33f, 0f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            sword.ActionList.Add(new ActionSystem.LocalMove(new Vector3(-0.5f, 0f, 2f), new Vector3(-0.5f, 0f, -0.5f), attackPos.gameObject, duration * 0.25f * 0.67f, duration * 0.25f * 0.33f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            sword.ActionList.Add(new ActionSystem.LocalMove(new Vector3(0.5f, 0f, -0.5f), new Vector3(0.5f, 0f, 0f), attackPos.gameObject, duration * 0.25f * 0.33f, duration * 0.25f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            sword.ActionList.Add(new ActionSystem.LocalMove(new Vector3(0.5f, 0f, 2f), new Vector3(0.5f, 0f, -0.5f), attackPos.gameObject, duration * 0.25f * 0.67f, duration * 0.25f + duration * 0.25f * 0.33f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            sword.ActionList.Add(new ActionSystem.LocalMove(new Vector3(0f, 0f, -0.5f), new Vector3(0f, 0f, 0f), attackPos.gameObject, duration * 0.5f * 0.33f, duration * 0.5f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            sword.ActionList.Add(new ActionSystem.RotateNoLerp(new Vector3(0f, 60f, 0f), new Vector3(0f, 0f, 0f), sword.parent.gameObject, duration * 0.5f * 0.5f, duration * 0.5f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            sword.ActionList.Add(new ActionSystem.LocalMove(new Vector3(0f, 0f, 3f), new Vector3(0f, 0f, -0.5f), attackPos.gameObject, duration * 0.5f * 0.67f, duration * 0.5f + duration * 0.5f * 0.33f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            sword.ActionList.Add(new ActionSystem.RotateNoLerp(new Vector3(0f, -60f, 0f), new Vector3(0f, 60f, 0f), sword.parent.gameObject, duration * 0.5f * 0.5f, duration * 0.5f + duration * 0.5f * 0.5f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            pRef.ApplyAttackSlow(duration);
        }

        // Plays the sound for this swing's stage, since DoAction advances the stage only
        // afterwards.
        pAudio.PlaySoloAttack(stage);
    }

    /// <summary>
    /// Unlike the solo routine, the swarm swing turns attackPos itself rather than the sword's
    /// parent, and it leaves resetTime unchanged.
    /// </summary>
    private void SwarmAttack()
    {
        if (PlayerController.Instance.GetControlType() == PlayerController.ControlType.Solo) return;
        resetTimer = 0;

        DamageData d = damageData[stage];
        float duration = durations[stage];

        //attack cooldown
        cooldown = duration;
        attackCooldown = duration;

        d.sender = pRef.gameObject;
        if (pRef.overkrill) d.fromOverkrill = true;

        //spawn sword
        attackPos.localPosition = Vector3.zero;
        attackPos.localRotation = Quaternion.identity;

        DamageSword sword = DamageSword.GenerateDamageSword(d, attackPos, duration, LayerMask.NameToLayer("PlayerHit"), false);

        if (activeSword is not null) pRef.OnChangeHitstop -= activeSword.SetActionListTimeScalar;
        activeSword = sword;

        pRef.OnChangeHitstop += sword.SetActionListTimeScalar;

        // Stage 0 winds up from 90° to 120° in the first third, then sweeps to -90° over the
        // remaining two thirds. Stage 1 is its mirror image.
        if (stage == 0)
        {
            sword.ActionList.Add(new ActionSystem.RotateNoLerp(new Vector3(0f, 120f, 0f), new Vector3(0f, 90f, 0f), attackPos.gameObject, duration * 0.33f, 0f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            sword.ActionList.Add(new ActionSystem.RotateNoLerp(new Vector3(0f, -90f, 0f), new Vector3(0f, 120f, 0f), attackPos.gameObject, duration * 0.67f, duration * 0.33f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            pRef.actionList.Add(new ActionSystem.Knockback(pRef.gameObject, 2f, 0f, pRef.transform.forward, 0.4f, duration * 0.33f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Linear, true));
            pRef.ApplyAttackSlow(duration);
        }
        else if (stage == 1)
        {
            sword.ActionList.Add(new ActionSystem.RotateNoLerp(new Vector3(0f, -120f, 0f), new Vector3(0f, -90f, 0f), attackPos.gameObject, duration * 0.33f, 0f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            sword.ActionList.Add(new ActionSystem.RotateNoLerp(new Vector3(0f, 90f, 0f), new Vector3(0f, -120f, 0f), attackPos.gameObject, duration * 0.67f, duration * 0.33f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            pRef.actionList.Add(new ActionSystem.Knockback(pRef.gameObject, 2f, 0f, pRef.transform.forward, 0.4f, duration * 0.33f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Linear, true));
            pRef.ApplyAttackSlow(duration);
        }
        else
        {
            sword.ActionList.Add(new ActionSystem.RotateNoLerp(new Vector3(0f, 120f, 0f), new Vector3(0f, 90f, 0f), attackPos.gameObject, duration * 0.2f, 0f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            // This 570° sweep, from 120 to -450, starts when the 0.2-long wind-up ends.
            sword.ActionList.Add(new ActionSystem.RotateNoLerp(new Vector3(0f, -450f, 0f), new Vector3(0f, 120f, 0f), attackPos.gameObject, duration * 0.8f, duration * 0.2f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Sigmoid));
            // The spin's lunge uses the wind-up's 0.2 offset instead of the one-third offset used
            // by the other swings.
            pRef.actionList.Add(new ActionSystem.Knockback(pRef.gameObject, 2f, 0f, pRef.transform.forward, 0.4f, duration * 0.2f, ActionSystem.ActionGroup.KrillAbility, false, Easing.EaseType.Linear, true));
            pRef.ApplyAttackSlow(duration);
        }

        pAudio.PlaySwarmAttack(stage);
    }
}
