/*
 * Shows the construct menu items only while the select action is held, by registering press and
 * release callbacks with the player controller in Start.
 */
using UnityEngine.InputSystem;
using UnityEngine;


public class ConstructMenu : MonoBehaviour
{
    [SerializeField] GameObject menuItems;
    // Start is called before the first frame update
    void Start()
    {
        PlayerController control = PlayerController.Instance;
        // PlayerController.Instance must already be set when Start runs.
        control.AddCallback(PlayerController.ControlType.Game, PlayerController.ActionType.start, "c_select", ShowConstruct);
        control.AddCallback(PlayerController.ControlType.Game, PlayerController.ActionType.released, "c_select", HideConstructMenu);
    }

    public void ShowConstruct(InputAction.CallbackContext context)
    {
        menuItems.SetActive(true);

    }
    public void HideConstructMenu(InputAction.CallbackContext context)
    {
        menuItems.SetActive(false);
    }
}
