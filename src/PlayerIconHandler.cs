/*
 * Swaps the HUD icons between solo and swarm modes and plays shakes on the krill gauge and player
 * icons. All of this runs as actions queued on one ActionList that Update advances each frame.
 * Start registers OnModeChange for the mode_swap input and OnDestroy removes it. Each mode change
 * clears the queue and queues alpha fades that show the new mode's icons and hide the others. The
 * shake helpers queue ramp, steady and damp phases built by UIShakeControls.
 */
using ActionSystem;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class PlayerIconHandler : MonoBehaviour
{

    // 0 = Solo Mode.    1 = Swarm Mode

    private int mode;

    private PlayerController pc;

    [Header("Lerp Timer")]
    [SerializeField] private float lerpTime;

    [Header("Main Image")]
    [SerializeField] private Image soloMain;
    [SerializeField] private Image swarmMain;

    [Header("Sub Image")]
    [SerializeField] private Image soloSub;
    [SerializeField] private Image swarmSub;

    [Header("Anchor Positions")]
    [SerializeField] private RectTransform mainPosition;
    [SerializeField] private RectTransform subPosition;

    [Header("Gauge References")]
    [SerializeField] private RectTransform health;
    [SerializeField] private RectTransform krillGauge;
    [SerializeField] private UIShakeControls krillGaugeShake;

    [Header("Player Icons References")]
    [SerializeField] private RectTransform PlayerIcons;
    [SerializeField] private UIShakeControls playerIconShake;

    
    private ActionList actions;

    private Player pRef;

    // Start is called before the first frame update
    void Start()
    {
        // The icons start in swarm mode. If the controller is already in solo control, one change
        // is forced below so the icons match; the default callback context is never read by
        // OnModeChange.
        mode = 1;
        pc = PlayerController.Instance;
        pc.AddCallback(PlayerController.ControlType.Game, PlayerController.ActionType.done, "mode_swap", OnModeChange);

        actions = new ActionList();

        // Uses the first Player found in the scene; OnModeChange reads its dead flag.
        pRef = FindObjectsOfType<Player>()[0];
        if (mode == 1 && pc.ActiveControl == PlayerController.ControlType.Solo)
        {
            OnModeChange(default(InputAction.CallbackContext));
        }
    }

    private void OnDestroy()
    {
        pc.RemoveCallback(PlayerController.ControlType.Game, PlayerController.ActionType.done, "mode_swap", OnModeChange);
    }

    public void OnModeChange(InputAction.CallbackContext c)
    {
        // If the player isn't alive, cancel this update.
        if (pRef.dead) { return; }

        // Drops any queued fades or shakes before the new mode's fades are queued.
        actions.Clear();

        // Toggles between 0 (solo) and 1 (swarm); e.g. swarm 1 becomes (1 + 1) % 2 = 0.
        mode = (mode + 1) % 2;
        switch (mode)
        {
            // Solo Mode
            case 0:
                SetAlpha(soloMain, 1f);
                SetAlpha(swarmSub, 1f);

                SetAlpha(soloSub, 0f);
                SetAlpha(swarmMain, 0f);
                break;

            // Swarm Mode
            case 1:
               SetAlpha(soloMain, 0f);
               SetAlpha(swarmSub, 0f);

               SetAlpha(soloSub, 1f);
               SetAlpha(swarmMain, 1f);
                break;

            default:
                break;
        }
    }

    public void ShakeKrillGauge()
    {

        actions.Add(krillGaugeShake.GetShakeRampAction(krillGauge));
        actions.Add(krillGaugeShake.GetShakeSteadyAction(krillGauge));
        actions.Add(krillGaugeShake.GetShakeDampAction(krillGauge));
    }

    public void ShakeIcons()
    {
        actions.Add(playerIconShake.GetShakeRampAction(PlayerIcons));
        actions.Add(playerIconShake.GetShakeSteadyAction(PlayerIcons));
        actions.Add(playerIconShake.GetShakeDampAction(PlayerIcons));
    }

    /// <summary>
    /// Changes only alpha and keeps the image's current RGB, lasting lerpTime.
    /// </summary>
    private void SetAlpha(Image image, float alpha)
    {
        Color c = image.color;
        c.a = alpha;
        actions.Add(new ActionSystem.ShiftImage(c, image, lerpTime, 0f));
    }

    private void MoveTo(RectTransform target, RectTransform destination)
    {
        actions.Add(new Move(destination.gameObject, target.gameObject, lerpTime, 0f));
    }

    // Update is called once per frame
    void Update()
    {
        actions.Update(Time.deltaTime);

        // Pressing M queues an icon shake directly through the Input class, outside the callback
        // system.
        if (Input.GetKeyDown(KeyCode.M))
        {
            ShakeIcons();
        }
    }
}

/// <summary>
/// Builds the three phases of a shake from one amplitude. Each phase's last argument is the sum of
/// the earlier phases' durations, e.g. ramp 0.2 and steady 0.5 give the damp phase 0.7.
/// </summary>
[System.Serializable]
public class UIShakeControls
{
    public float shakeAmp;
    public float rampDur;
    public float steadyDur;
    public float dampDur;

    public UIAction GetShakeRampAction(RectTransform uiRectTransform)
    {
        return new UIShakeRamp(shakeAmp,uiRectTransform,rampDur,0);
    }

    public UIShake GetShakeSteadyAction(RectTransform uiRectTransform)
    {
        return new UIShake(shakeAmp, uiRectTransform, steadyDur, rampDur);
    }

    public UIAction GetShakeDampAction(RectTransform uiRectTransform)
    {
        return new UIShakeDamp(shakeAmp, uiRectTransform, dampDur, rampDur + steadyDur);
    }
}
