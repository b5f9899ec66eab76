/*
 * Base for a player ability bound to one input action. The constructor stores the cooldown length
 * and the player, finds the player's PlayerAudio, and registers DoAction with the PlayerController
 * singleton for the given control mode, action phase and action name. Callbacks keep arriving
 * until Destroy removes that same registration.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using AI.Flocking;

public abstract class PlayerAbility
{
    protected float cooldown;
    protected readonly float cooldownTime;
    protected Player pRef;
    protected PlayerAudio pAudio;

    protected readonly PlayerController.ControlType ct;
    protected readonly PlayerController.ActionType at;
    protected readonly string action;

    public abstract void DoAction(InputAction.CallbackContext c);
    public abstract void Update();

    protected PlayerAbility(float _cooldownTime, Player player, PlayerController.ControlType c, PlayerController.ActionType a, string _action)
    {
        cooldownTime = _cooldownTime;
        pRef = player;
        ct=c; at = a; action = _action;
        pAudio = pRef.GetComponent<PlayerAudio>();

        PlayerController.Instance.AddCallback(ct, at, action, DoAction);
    }

    public virtual void Destroy()
    {
        PlayerController.Instance.RemoveCallback(ct, at, action, DoAction);
    }

    public virtual void OnQuit() { }
}
