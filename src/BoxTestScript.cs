/*
 * Recolors this object's material when the Game control mode reports a "move" input, using a color
 * from colorArr chosen by axis and sign. The color returns to the starting one when the input
 * drops to zero, or after about a second with no new input. Start grabs the renderer and its
 * default color, switches the shared PlayerController to Game mode and registers MoveHandle;
 * OnDestroy unregisters it. MoveHandle sets buttonPressed, and Update consumes it to restart the
 * one-second reset countdown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class BoxTestScript : MonoBehaviour
{

    /// <summary>
    /// Needs at least four entries: index 0 and 2 serve positive and negative x, index 1 and 3
    /// positive and negative z.
    /// </summary>
    [SerializeField] private List<Color> colorArr;

    [SerializeField] private bool listenXDir = true;

    [SerializeField] private char BoxID = '0';

    PlayerController Ref;

    Renderer r;

    private float resetColorTimer;

    private const float resetColorTime = 1.0f;

    private bool buttonPressed = false;

    private Color defaultColor;

    // Start is called before the first frame update
    void Start()
    {
        r = GetComponent<Renderer>();
        defaultColor = r.material.color;
        resetColorTimer = resetColorTime;

        Ref = PlayerController.Instance;


        Ref.SetActiveControlMode(PlayerController.ControlType.Game);

        Ref.AddCallback(PlayerController.ControlType.Game, PlayerController.ActionType.doing, "move", MoveHandle);
    }

    private void OnDestroy()
    {
        Ref.RemoveCallback(PlayerController.ControlType.Game, PlayerController.ActionType.doing, "move", MoveHandle);
    }

    void MoveHandle(InputAction.CallbackContext c)
    {
        Vector3 moveVal = c.ReadValue<Vector3>();

        Debug.Log("new value: " + moveVal);


        // Each box watches one axis. With listenXDir true, an input with x zero and z nonzero
        // matches no branch, so it changes nothing.
        if(listenXDir && moveVal.x!=0)
        {
            Debug.Log("Box " + BoxID + " heard the new x dir (" + moveVal.x + ")");

            buttonPressed = true;

            if ( moveVal.x > 0)
            {
                r.material.color = colorArr[0];
            }
            else
            {
                r.material.color = colorArr[2];
            }
        }
        else if(!listenXDir && moveVal.z!=0)
        {
            Debug.Log("Box " + BoxID + " heard the new y dir (" + moveVal.y + ")");

            buttonPressed = true;


            if (moveVal.z > 0)
            {
                r.material.color = colorArr[1];
            }
            else
            {
                r.material.color = colorArr[3];
            }
        }
        else if(moveVal.x==0 && moveVal.z==0)
        {
            Debug.Log("box heard 0! resetting color");
            r.material.color = defaultColor;
        }
    }
    // Update is called once per frame
    void Update()
    {
        // A press heard this frame restarts the countdown, so the color holds until resetColorTime
        // seconds after the last input.
        if (buttonPressed)
        {
            resetColorTimer = resetColorTime;
            buttonPressed = false;
        }
        else
        {
            resetColorTimer -= Time.deltaTime;

            if (resetColorTimer <= 0)
            {
                Debug.Log("time is up, resetting color");
                r.material.color = defaultColor;
                resetColorTimer = resetColorTime;
            }
        }

    }
}
