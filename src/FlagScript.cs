/*
 * Plays a flag swing on each solo "attack" input by queuing actions on a private ActionList that
 * Update advances every frame. The list's time scalar follows the hitstop of the Player above
 * playerAttackPos, so the swing slows or pauses with it. The callback registered in Start is
 * removed in OnDestroy.
 */
using UnityEngine;
using KrillInput = UnityEngine.InputSystem.InputAction.CallbackContext;
using ActionSystem;
using static Easing;

public class FlagScript : MonoBehaviour
{
    private Vector3 initialPosition;
    [SerializeField] private GameObject playerAttackPos;
    [SerializeField] private TrailRenderer trail;
    [Tooltip("The player which the flag is attached to")]
    [SerializeField] private Player player;

    ActionList actionList;

    // Start is called before the first frame update
    void Start()
    {
        initialPosition = transform.localPosition;
        actionList = new ActionList();
        PlayerController.Instance.AddCallback(PlayerController.ControlType.Solo, PlayerController.ActionType.done, "attack", OnAttack);
        playerAttackPos.GetComponentInParent<Player>().OnChangeHitstop += SetActionListScalar;
    }

    private void OnDestroy()
    {
        PlayerController.Instance.RemoveCallback(PlayerController.ControlType.Solo, PlayerController.ActionType.done, "attack", OnAttack);
    }

    // Update is called once per frame
    void Update()
    {
        actionList.Update(Time.deltaTime);
    }

    public void SetActionListScalar(float scalar)
    {
        actionList.TimeScalar = scalar;
    }

    private void OnAttack(KrillInput input)
    {
        // Clearing first cancels any swing still running, so a new attack starts over.
        actionList.Clear();

        // One second is used when no player is assigned; otherwise the current attack stage sets
        // the length.
        float duration = 1.0f;

        if(player)
        {
            Attack attack = player.Attack;
            int stage = attack.Stage;
            duration = attack.GetDurationAtStage(stage);
        }

        // The flag snaps to 90 degrees on X, then RotateNoLerp returns it to zero over 20% of the
        // duration, e.g. 0.1s for a 0.5s attack.
        gameObject.transform.localRotation = Quaternion.Euler(90, 0, 0);
        actionList.Add(new TrailSet(trail, duration, 0.1f, ActionGroup.AttackAnimation));

        actionList.Add(new ParentFor(playerAttackPos, gameObject, duration, 0f, ActionGroup.AttackAnimation, true));
        actionList.Add(new RotateNoLerp(new Vector3(0, 0, 0), gameObject, 0.2f * duration, 0, ActionGroup.AttackAnimation));
        // This move back takes a fixed 0.2s and does not scale with the duration.
        actionList.Add(new LocalMove(initialPosition, gameObject, 0.2f, 0, ActionGroup.AttackAnimation));
    }
}
