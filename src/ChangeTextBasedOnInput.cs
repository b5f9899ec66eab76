/*
 * Each frame, shows the controller prompt text while the input system reports a current gamepad,
 * and the keyboard prompt text otherwise.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ChangeTextBasedOnInput : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;

    [SerializeField] private string ControllerInputText;

    [SerializeField] private string KeyboardInputText;

    private void Update()
    {
        if (Gamepad.current != null)
        {
            text.text = ControllerInputText;
        }
        else
        {
            text.text = KeyboardInputText;
        }
    }
}
