/*
 * Turns the player toward an enemy whenever an attack input fires under any of the three control
 * types. Encounter start events hand over the enemy list. TargetEnemy keeps the current target
 * while it is alive and in range; otherwise it picks the nearest living enemy within maxDist and
 * within maxAngleDiffDeg of the player's forward direction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(Player))]
public class AutoTargeterNew : MonoBehaviour
{
    [Header("Target Conditions")]
    [Tooltip("Max dist from which aim to a target can be snapped to.")]
    [SerializeField] private float maxDist = 5f;
    [Tooltip("Max angle diff between enemy and player which the player can snap to.")]
    [SerializeField] private float maxAngleDiffDeg = 90f;

    private Player pRef;
    private List<Enemy> activeEnemies;
    private Enemy target;

    /// <summary>
    /// Cached in Start so range checks can compare squared magnitudes. With maxDist 5 it is 25, so
    /// an enemy 4 m away (16) qualifies and one 6 m away (36) does not. Changes to maxDist after
    /// Start are not picked up.
    /// </summary>
    private float maxDistSq;

    void Start()
    {
        pRef = GetComponent<Player>();

        Encounter.OnAnyEncounterStartEvents?.AddListener(GetNewEnemies);

        PlayerController instance = PlayerController.Instance;
        instance.AddCallback(PlayerController.ControlType.Game, PlayerController.ActionType.done, "attack", TargetEnemy);
        instance.AddCallback(PlayerController.ControlType.Swarm, PlayerController.ActionType.done, "c_hammer", TargetEnemy);
        instance.AddCallback(PlayerController.ControlType.Solo, PlayerController.ActionType.done, "c_scissors", TargetEnemy);

        maxDistSq = maxDist * maxDist;
    }

    private void OnDestroy()
    {
        Encounter.OnAnyEncounterStartEvents?.RemoveListener(GetNewEnemies);
        PlayerController instance = PlayerController.Instance;
        instance.RemoveCallback(PlayerController.ControlType.Game, PlayerController.ActionType.done, "attack", TargetEnemy);
        instance.RemoveCallback(PlayerController.ControlType.Swarm, PlayerController.ActionType.done, "c_hammer", TargetEnemy);
        instance.RemoveCallback(PlayerController.ControlType.Solo, PlayerController.ActionType.done, "c_scissors", TargetEnemy);
    }

    public void GetNewEnemies(List<Enemy> enemies)
    {
        activeEnemies = enemies;
    }

    /// <summary>
    /// A kept target is rechecked only for death and distance, not for angle, so it stays selected
    /// even when it is behind the player.
    /// </summary>
    void TargetEnemy(InputAction.CallbackContext a)
    {
        if (target == null)
        {
            //setting a target for the first time
            target = GetClosestEnemy();
        } else
        {
            float distSq = (pRef.transform.position - target.transform.position).sqrMagnitude;
            if (target.IsDead || distSq > maxDistSq)
            {
                target = GetClosestEnemy();
            }
        }

        //set aim
        if (target == null)
        {
            // With no candidate, the player's facing is left as it is.
            return;
        }

        pRef.LookAt(target.gameObject);
    }

    /// <summary>
    /// Returns null before any encounter has supplied enemies, or when no enemy passes the filters.
    /// </summary>
    Enemy GetClosestEnemy()
    {
        //early return for no reference
        if (activeEnemies == null)
        {
            return null;
        }

        Enemy cur = null;
        float minDistSq = float.MaxValue;

        foreach (Enemy e in activeEnemies)
        {
            if (e.IsDead) continue;
            float distSq = (pRef.transform.position - e.transform.position).sqrMagnitude;
            // Vector3.Angle gives 0 to 180 degrees, so the default of 90 accepts only enemies in
            // the player's front half.
            float angle = Vector3.Angle(pRef.transform.forward, e.transform.position - pRef.transform.position);
            // Because the comparisons are strict, an enemy exactly at maxDist or maxAngleDiffDeg
            // is skipped. On equal distances, the first enemy in the list wins.
            if (distSq < maxDistSq && angle < maxAngleDiffDeg && distSq < minDistSq)
            {
                cur = e;
                minDistSq = distSq;
            }
        }

        return cur;
    }
}
