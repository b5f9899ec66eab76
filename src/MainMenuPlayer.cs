/*
 * Switches the player to Menu control while this object exists, and restores the earlier mode when
 * it is destroyed.
 */
using AI.Flocking;
using UnityEngine;

public class MainMenuPlayer : MonoBehaviour {
    [SerializeField] private PlayerController.ControlType oldControl;

    private BoidManager bm;

    private void Start() {
        oldControl = PlayerController.Instance.ActiveControl;
        // Swarm mode is set before the child BoidManager's follow is toggled.
        PlayerController.Instance.SetActiveControlMode(PlayerController.ControlType.Swarm);
        bm = transform.GetChild(0)?.gameObject.GetComponent<BoidManager>();
        bm?.ToggleFollow(default);
        PlayerController.Instance.SetActiveControlMode(PlayerController.ControlType.Menu);
    }

    private void OnDestroy() {
        // A saved Menu mode is replaced by Solo, so destroying this never leaves Menu active.
        if (oldControl == PlayerController.ControlType.Menu) {
            PlayerController.Instance.SetActiveControlMode(PlayerController.ControlType.Solo);
        } else {
            PlayerController.Instance.SetActiveControlMode(oldControl);
        }
    }
}
