/*
 * Spawns a scissors attack that snips enemies near it and curses each one it hits. Start picks the
 * first enemy in range as the inherited target, then queues a fixed sequence on actionList: the
 * blades swing open, two damage boxes open, the blades close and the object kills itself. Update
 * advances that list every frame and counts down the inherited backupTimer. Each distinct living
 * enemy reported to OnHit gets its own KrillScissorsCurse, which is handed to
 * KrillScissorsManager.
 */
using AI.Flocking;
using System.Collections.Generic;
using UnityEngine;

public class KrillScissors : KrillConstruct
{
    [Header("References")]
    [SerializeField] private Transform bladeOffset1;
    [SerializeField] private Transform bladeOffset2;
    [SerializeField] private AudioClip bladeCurseSound;

    [Header("Scissors Blade")]
    [SerializeField] private Transform blade1;
    [SerializeField] private Transform blade2;
    [SerializeField] private float anticipationTime = 0.2f;
    [SerializeField] private float angle = 60f;

    [Header("Damage Info")]
    [SerializeField] private DamageData damage;
    [SerializeField] private Vector3 bladeHitBox;
    [SerializeField] private GameObject attackMidPoint; 

    /// <summary>
    /// Holds the timed actions queued by CreateSequenece and OnHit. Update advances it by the frame
    /// delta, so nothing queued here runs before the next Update.
    /// </summary>
    private ActionSystem.ActionList actionList;

    [SerializeField] private DamageData executionDamage;
    [SerializeField] private Vector3 executionHitbox;
    [Header("Execute")]
    [SerializeField] private float targetRadius = 1f;

    [Header("Curse Scissors")]
    [SerializeField] private KrillScissorsCurse cursePrefab;
    [SerializeField] private Vector3 curseOffset;

    /// <summary>
    /// Enemies already cursed by this swing. Both blade damage boxes report to OnHit, so without
    /// this list one enemy could get two curses.
    /// </summary>
    private List<Enemy> hitTargets;
    /// <summary>
    /// Set on the first accepted hit so the camera shake is queued once per scissors, not once per
    /// enemy.
    /// </summary>
    private bool hasHit;
    
    [Header("Camera Shake")]
    [SerializeField] private float camIntensity = 1f;
    [SerializeField] private float camFrequency = 0.5f;
    [SerializeField] private float camDuration = 0.2f;
    /// <summary>
    /// The list must exist before CreateSequenece adds to it, and FindTarget runs first so the
    /// inherited target is set early.
    /// </summary>
    private void Start()
    {
        actionList = new ActionSystem.ActionList();
        hitTargets = new List<Enemy>();
        FindTarget();
        CreateSequenece();
    }

    private void Update()
    {
        // The backup lifetime can destroy the object even if the Kill action at the end of the
        // sequence has not run yet.
        UpdateLifetime();
        actionList.Update(Time.deltaTime);
    }

    private void CreateSequenece()
    {
        // With angle 60 the vector is (0, 60, 0). Blade offset 2 gets its negation and offset 1
        // the vector itself, so the blades turn in opposite directions over anticipationTime.
        Vector3 angVec = new Vector3(0f, angle, 0f);

        actionList.Add(new ActionSystem.Rotate(-angVec, bladeOffset2.gameObject, anticipationTime, 0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear));
        actionList.Add(new ActionSystem.Rotate(angVec, bladeOffset1.gameObject, anticipationTime, 0f, ActionSystem.ActionGroup.AttackAnimation, true, Easing.EaseType.Linear));

        // Each blade opens a box of size bladeHitBox on the PlayerHit layer for 0.5 s. Every hit
        // goes to OnHit, which drops duplicates.
        actionList.Add(new ActionSystem.MakeDamageBox(blade1.gameObject, 0.5f, damage, Vector3.zero, bladeHitBox, LayerMask.NameToLayer("PlayerHit"), OnHit, attackMidPoint, 0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear));
        actionList.Add(new ActionSystem.MakeDamageBox(blade2.gameObject, 0.5f, damage, Vector3.zero, bladeHitBox, LayerMask.NameToLayer("PlayerHit"), OnHit, attackMidPoint, 0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear));

        // Both offsets are driven back to zero rotation over 0.2 s, closing the blades.
        actionList.Add(new ActionSystem.Rotate(Vector3.zero, bladeOffset1.gameObject, 0.2f, 0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear));
        actionList.Add(new ActionSystem.Rotate(Vector3.zero, bladeOffset2.gameObject, 0.2f, 0f, ActionSystem.ActionGroup.AttackAnimation, true, Easing.EaseType.Linear));



        actionList.Add(new ActionSystem.Kill(gameObject, 0.1f, 0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear));
    }

    private void CreateExecution()
    {
        actionList.Add(new ActionSystem.Move(target.transform.position + Vector3.down * 1.5f, blade1.gameObject, 0.2f, 0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear));
        actionList.Add(new ActionSystem.Move(target.transform.position + Vector3.up * 1.5f, blade2.gameObject, 0.2f, 0f, ActionSystem.ActionGroup.AttackAnimation, true, Easing.EaseType.Linear));

        actionList.Add(new ActionSystem.MakeDamageBox(blade1.gameObject, 0.5f, executionDamage, Vector3.zero, executionHitbox, LayerMask.NameToLayer("PlayerHit"), OnHit, 0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear));
        actionList.Add(new ActionSystem.MakeDamageBox(blade2.gameObject, 0.5f, executionDamage, Vector3.zero, executionHitbox, LayerMask.NameToLayer("PlayerHit"), OnHit, 0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear));
        actionList.Add(new ActionSystem.Move(blade2.gameObject.transform.position + Vector3.up * 2, blade2.gameObject, 0.1f, 0f, ActionSystem.ActionGroup.AttackAnimation, true, Easing.EaseType.Linear));
        actionList.Add(new ActionSystem.Move(blade1.gameObject, blade2.gameObject, 0.5f, 0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear));

        actionList.Add(new ActionSystem.CameraShake(camIntensity, camFrequency, camDuration, 0.4f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear));
    }

    private void UpdateLifetime()
    {
        // backupTimer is inherited from KrillConstruct and is not set in this class.
        backupTimer -= Time.deltaTime;

        if (backupTimer <= 0)
        {
            Destroy(gameObject);
        }
    }

    private void OnHit(IHittable hitTarget)
    {
        // The hit is cast straight to Enemy. The checks below then drop null, dead and already
        // cursed enemies, in that order.
        Enemy enemy = (Enemy)hitTarget;

        if (enemy == null)
        {
            return;
        }

        if (enemy.IsDead)
        {
            return;
        }

        if (hitTargets.Contains(enemy))
        {
            return;
        }

        if (!hasHit)
        {
            actionList.Add(new ActionSystem.CameraShake(camIntensity, camFrequency, camDuration, 0f, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.Linear));
            hasHit = true;
        }

        // The curse spawns at the enemy's position plus curseOffset. Its target and offset are
        // assigned right after Instantiate, which is before the curse's Start runs and subscribes
        // to that enemy's events.
        KrillScissorsCurse cScissor = Instantiate(cursePrefab, enemy.transform.position + curseOffset, enemy.transform.rotation);
        cScissor.target = enemy;
        cScissor.targetOffset = curseOffset;

        hitTargets.Add(enemy);

        // The manager releases queued curses one at a time and calls Appear on a curse that has
        // not appeared yet.
        KrillScissorsManager.QueueKrizzors(cScissor);
    }

    private void FindTarget()
    {
        // The mask 1 << layer keeps only colliders on the Enemy layer within targetRadius of this
        // object.
        Collider[] targets = Physics.OverlapSphere(transform.position, targetRadius, 1 << LayerMask.NameToLayer("Enemy"));

        // Only the first collider found is used. With no enemy in range, the inherited target
        // keeps whatever value it had.
        foreach (Collider coll in targets)
        {
            target = coll.gameObject;
            break;
        }
    }
}
