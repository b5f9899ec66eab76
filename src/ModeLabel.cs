using TMPro;
using UnityEngine.InputSystem;
using UnityEngine;

public class ModeLabel : MonoBehaviour {
    TMP_Text text;
    int mode; // 0 = solo, 1 = swarm
    PlayerController pc;
    private Player player;

    void Start() {
        text = this.gameObject.GetComponent<TMP_Text>();
        // Play starts in Solo, so the first swap shows Swarm; the label only tracks swaps by
        // counting them.
        mode = 0;
        pc = PlayerController.Instance;
        pc.AddCallback(PlayerController.ControlType.Game, PlayerController.ActionType.done, "mode_swap", OnModeChange);
        player = FindObjectOfType<Player>();
    }

    private void Update() {
        if (player.dead) OnPlayerDeath();
    }

    public void OnPlayerDeath() {
        // On death while in Solo a label still showing Swarm is toggled as if a swap happened,
        // keeping it in step with the control type.
        if (pc.GetControlType() is PlayerController.ControlType.Solo && mode == 1) OnModeChange(default);
    }

    public void OnModeChange(InputAction.CallbackContext c) {
        mode += 1;
        mode %= 2;

        switch (mode) {
            case 0:
                text.text = "Mode: Solo";
                break;
            case 1:
                text.text = "Mode: Swarm";
                break;
        }
    }
}
