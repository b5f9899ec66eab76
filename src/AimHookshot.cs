using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Ability that fires when the hookshot button is pressed. Once the press has been held for
/// windupTime, it aims: an indicator sits over the default target, which is kept as the player's
/// lastEnemyAttacked for HookshotSpawner to throw at. HookshotSpawner ends the aim on release.
/// </summary>
public class AimHookshot : PlayerAbility
{
    private readonly float windupTime;
    private float windupLeft;
    // The indicator floats this far above the target's origin.
    private readonly Vector3 indicatorOffset = new Vector3(0f, 2f, 0f);

    public AimHookshot(Player pRef, float _windupTime, PlayerController.ControlType c, string action) : base(0, pRef, c, PlayerController.ActionType.start, action)
    {
        windupTime = _windupTime;
    }

    public override void DoAction(InputAction.CallbackContext c)
    {
        if (pRef.dead)
            return;

        pRef.aimCharging = true;
        windupLeft = windupTime;
    }

    public override void Update()
    {
        // The release (HookshotSpawner) clears aimCharging, which ends both the windup and the aim.
        if (!pRef.aimCharging)
            return;

        if (!pRef.aiming)
        {
            windupLeft -= Time.deltaTime;
            if (windupLeft > 0f)
                return;
            pRef.aiming = true;
        }

        // The target follows the player's facing while the button stays held.
        Enemy t = pRef.FindDefaultTarget();
        if (t == null)
            return;

        pRef.lastEnemyAttacked = t.gameObject;

        if (pRef.aimIndicatorRef == null)
            pRef.aimIndicatorRef = Object.Instantiate(pRef.testSphere, t.transform.position + indicatorOffset, Quaternion.identity);
        else
            pRef.aimIndicatorRef.transform.position = t.transform.position + indicatorOffset;
    }
}
