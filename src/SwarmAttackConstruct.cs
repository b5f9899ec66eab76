/*
 * Shows this object briefly when a Swarm-mode attack completes. OnAttack clears any running
 * actions, sizes the object to the player's current attack stage and queues a one-second ShowFor.
 * Update advances the action list every frame, and the parent Player's hitstop event rescales that
 * list's time through SetActionListScalar.
 */
using ActionSystem;
using UnityEngine;
using UnityEngine.InputSystem;

public class SwarmAttackConstruct : MonoBehaviour
{
    private ActionList actionList = new ActionList();

    Player player;

    private void Start()
    {
        PlayerController.Instance.AddCallback(PlayerController.ControlType.Swarm, PlayerController.ActionType.done, "attack", OnAttack);

        GetComponentInParent<Player>().OnChangeHitstop += SetActionListScalar;

        player = GetComponentInParent<Player>();
    }

    private void OnDestroy()
    {
        PlayerController.Instance.RemoveCallback(PlayerController.ControlType.Swarm, PlayerController.ActionType.done, "attack", OnAttack);
    }

    public void SetOffsets(Vector3 offset)
    {
        transform.localPosition = offset;
    }

    void Update()
    {
        actionList.Update(Time.deltaTime);
    }

    public void SetActionListScalar(float scalar)
    {
        actionList.TimeScalar = scalar;
    }

    void OnAttack(InputAction.CallbackContext c)
    {
        // Ignores the callback unless the active control type is currently Swarm.
        if (PlayerController.Instance.GetControlType() != PlayerController.ControlType.Swarm) return;

        // Clearing first makes a new attack restart the show instead of stacking a second one.
        actionList.Clear();

        Attack attack = player.Attack;

        Vector3 startSize = attack.GetScaleAtStage(attack.Stage);

        transform.localScale = startSize;

        const float time = 1f;
        actionList.Add(new ShowFor(gameObject, time, 0));
    }
}
