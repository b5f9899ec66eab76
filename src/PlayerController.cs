/*
 * Keeps one persistent input controller that owns a ControlMap and its three action maps (solo,
 * swarm, menu), and lets other code attach callbacks, rebind keys and disable named actions for a
 * set time, choosing maps by ControlType. GetMaps turns a ControlType into a list of maps, with
 * Game meaning both solo and swarm. SetActiveControlMode and SwapGameControlMode switch which maps
 * are on and track activeControl and lastGameControl. Timed disables go into disabledActions and
 * are counted down each frame in Update. InitActions also saves the Windows sticky keys settings
 * and turns their hotkey off, and OnApplicationQuit writes the saved settings back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerController : MonoBehaviour
{
    // Instance variable
    private static PlayerController _instance;

    /// <summary>
    /// Finds or creates the singleton on first use. Once quitGame is set, it no longer searches or
    /// creates, and returns _instance as it stands.
    /// </summary>
    public static PlayerController Instance
    {
        get
        {
            if (!_instance && !quitGame)
            {
                _instance = FindObjectOfType<PlayerController>();

                if (!_instance)
                {
                    GameObject container = new GameObject();
                    container.name = "PlayerController";
                    // AddComponent runs the new component's Awake at once, which sets _instance
                    // and calls InitActions, so the maps exist before the getter returns.
                    _instance = container.AddComponent<PlayerController>();
                    DontDestroyOnLoad(container);
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Only ever Solo, Swarm or Menu, because a Game request is resolved to one of the two game
    /// maps.
    /// </summary>
    public PlayerController.ControlType ActiveControl
    {
        get { return activeControl; }
    }

    // Instance info for player controls
    private ControlMap actions;
    private InputActionMap solo;
    private InputActionMap swarm;
    private InputActionMap menu;

    /// <summary>
    /// Indexed in ControlType order by GetMaps: 0 is Game {solo, swarm}, 1 solo, 2 swarm, 3 menu.
    /// </summary>
    private List<List<InputActionMap>> controlTypeMaps;
    /// <summary>
    /// Each entry pairs a disabled action with the seconds left before Update may enable it again.
    /// </summary>
    List<(InputAction, float)> disabledActions;

    public enum ControlType
    {
        Game,
        Solo,
        Swarm,
        Menu
    }

    /// <summary>
    /// Remembers whether solo or swarm was the last game mode; switching to Menu leaves it as is,
    /// so a later Game request returns to it.
    /// </summary>
    ControlType lastGameControl = ControlType.Solo;
    ControlType activeControl = ControlType.Solo;

    public enum ActionType
    {
        start,
        doing,
        done,
        released,
        cancelled
    }



    /// <summary>
    /// Subscribes func in every map of ct, so with Game the same handler is attached to the
    /// same-named action in both solo and swarm. FindAction is called with throwIfNotFound set, so
    /// a name missing from any of those maps throws. Doing subscribes to both performed and
    /// canceled, so the handler also hears the release; released and cancelled are the same
    /// subscription.
    /// </summary>
    public void AddCallback(ControlType ct, ActionType at, string action, System.Action<UnityEngine.InputSystem.InputAction.CallbackContext> func)
    {
        List<InputActionMap> maps = GetMaps(ct);
        foreach (InputActionMap map in maps)
        {
            switch(at)
            {
                case ActionType.start:
                    map.FindAction(action, true).started += func;
                    break;
                case ActionType.doing:
                    InputAction act = map.FindAction(action, true);
                    act.performed += func;
                    act.canceled += func;
                    break;
                case ActionType.done:
                    map.FindAction(action, true).performed += func;
                    break;
                case ActionType.released:
                case ActionType.cancelled:
                    map.FindAction(action, true).canceled += func;
                    break;
            }
        }
    }

    /// <summary>
    /// Undoes AddCallback only when given the same ct, at and action; removing a doing handler as
    /// done would leave its canceled subscription in place.
    /// </summary>
    public void RemoveCallback(ControlType ct, ActionType at, string action, System.Action<UnityEngine.InputSystem.InputAction.CallbackContext> func)
    {
        List<InputActionMap> maps = GetMaps(ct);
        foreach (InputActionMap map in maps)
        {
            switch (at)
            {
                case ActionType.start:
                    map.FindAction(action, true).started -= func;
                    break;
                case ActionType.doing:
                    InputAction act = map.FindAction(action, true);
                    act.performed -= func;
                    act.canceled -= func;
                    break;
                case ActionType.done:
                    map.FindAction(action, true).performed -= func;
                    break;
                case ActionType.released:
                case ActionType.cancelled:
                    map.FindAction(action, true).canceled -= func;
                    break;
            }
        }
    }

    /// <summary>
    /// Starts one interactive rebinding per map of ct, so Game starts two at once. Mouse controls
    /// are ignored, and after a match it waits 0.1 s in case a better control is pressed.
    /// </summary>
    public void RemapControl(ControlType ct, string action)
    {
        List<InputActionMap> maps = GetMaps(ct);
        foreach (InputActionMap map in maps)
        {
            InputAction act = map.FindAction(action, true);
            // An enabled action cannot be rebound, so it is off until the rebinding ends, then on
            // again if it was on, and the operation is disposed.
            bool wasEnabled = act.enabled;
            act.Disable();
            System.Action<InputActionRebindingExtensions.RebindingOperation> end = op => { if (wasEnabled) act.Enable(); op.Dispose(); };
            act.PerformInteractiveRebinding().WithControlsExcluding("Mouse").OnMatchWaitForAnother(0.1f).OnComplete(end).OnCancel(end).Start();
        }
    }

    /// <summary>
    /// Starts each rebinding in list order without waiting for the previous one to finish.
    /// </summary>
    public void RemapControls(List<(ControlType, string)> actionList)
    {
        foreach((ControlType, string) tuple in actionList)
        {
            RemapControl(tuple.Item1, tuple.Item2);
        }
    }

    /// <summary>
    /// Time is in seconds, counted down against Time.deltaTime. One entry is added per map, and if
    /// the same action is disabled twice, the entry that runs out first re-enables it. A time of
    /// zero or less is re-enabled on the next Update.
    /// </summary>
    public void DisableControl(ControlType ct, string action, float time)
    {
        List<InputActionMap> maps = GetMaps(ct);
        foreach (InputActionMap map in maps)
        {
            InputAction act = map.FindAction(action, true);
            act.Disable();
            disabledActions.Add((act, time));
        }
    }

    public void DisableControls(List<(ControlType, string)> actionList, float time)
    {
        foreach ((ControlType, string) tuple in actionList)
        {
            DisableControl(tuple.Item1, tuple.Item2, time);
        }
    }

    /// <summary>
    /// Same as the overload above, but each entry carries its own time.
    /// </summary>
    public void DisableControls(List<Tuple<ControlType, string, float>> timeActionList)
    {
        foreach (Tuple<ControlType, string, float> tuple in timeActionList)
        {
            DisableControl(tuple.Item1, tuple.Item2, tuple.Item3);
        }
    }

    /// <summary>
    /// Turns the action on at once and drops every pending timer for it, so Update will not act on
    /// it again.
    /// </summary>
    public void EnableControl(ControlType ct, string action)
    {
        List<InputActionMap> maps = GetMaps(ct);
        foreach (InputActionMap map in maps)
        {
            InputAction act = map.FindAction(action, true);
            act.Enable();
            disabledActions.RemoveAll(item => item.Item1 == act);
        }
    }

    public void EnableControls(List<(ControlType, string)> actionList)
    {
        foreach ((ControlType, string) tuple in actionList)
        {
            EnableControl(tuple.Item1, tuple.Item2);
        }
    }

    /// <summary>
    /// Game re-enables whichever game map lastGameControl names, while Menu turns both game maps
    /// off and keeps lastGameControl. Unlike SwapGameControlMode, this does not touch the telemetry
    /// timers.
    /// </summary>
    public void SetActiveControlMode(ControlType ct)
    {
        switch(ct)
        {
            case ControlType.Game:
                if(lastGameControl == ControlType.Solo)
                {
                    solo.Enable();
                    swarm.Disable();
                    activeControl = ControlType.Solo;
                }
                else
                {
                    solo.Disable();
                    swarm.Enable();
                    activeControl = ControlType.Swarm;
                }
                menu.Disable();
                break;
            case ControlType.Solo:
                solo.Enable();
                swarm.Disable();
                menu.Disable();
                lastGameControl = ControlType.Solo;
                activeControl = ControlType.Solo;
                break;
            case ControlType.Swarm:
                solo.Disable();
                swarm.Enable();
                menu.Disable();
                lastGameControl = ControlType.Swarm;
                activeControl = ControlType.Swarm;
                break;
            case ControlType.Menu:
                solo.Disable();
                swarm.Disable();
                menu.Enable();
                activeControl = ControlType.Menu;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Toggles based on lastGameControl rather than activeControl, returns the new game mode, and
    /// switches the solo and swarm telemetry timers when a TelemetrySystem exists. The menu map is
    /// not changed here.
    /// </summary>
    public ControlType SwapGameControlMode()
    {
        if(lastGameControl == ControlType.Solo)
        {
            solo.Disable();
            swarm.Enable();
            lastGameControl = ControlType.Swarm;
            activeControl = ControlType.Swarm;
            if (TelemetrySystem.instance != null)
            {
                TelemetrySystem.instance.ChangeStateOfTimer("Amount of Time In Swarm Mode", true);
                TelemetrySystem.instance.ChangeStateOfTimer("Amount of Time In Solo Mode", false);
            }
        }
        else
        {
            solo.Enable();
            swarm.Disable();
            lastGameControl = ControlType.Solo;
            activeControl = ControlType.Solo;
            if (TelemetrySystem.instance != null)
            {
                TelemetrySystem.instance.ChangeStateOfTimer("Amount of Time In Solo Mode", true);
                TelemetrySystem.instance.ChangeStateOfTimer("Amount of Time In Swarm Mode", false);
            }
        }

        return lastGameControl;
    }

    /// <summary>
    /// Returns lastGameControl, not activeControl, so in Menu mode it reports the game mode that a
    /// Game request would restore.
    /// </summary>
    public ControlType GetControlType()
    {
        return lastGameControl;
    }

    /// <summary>
    /// The first instance becomes the singleton and sets up the input maps. Any later copy, for
    /// example one loaded with a new scene, destroys its own GameObject.
    /// </summary>
    private void Awake()
    {
        if(!_instance)
        {
            // First Instance of the script isn't this instance, so make this instance be persistent through scene transitions
            _instance = this;
            DontDestroyOnLoad(gameObject);

            // Setup instance
            InitActions();
        }
        else if(_instance != this)
        {
            // Instance already exists and isn't this, so delete itself
            DestroyImmediate(gameObject);
        }
    }

    /// <summary>
    /// Matches the Win32 STICKYKEYS layout of two uints; cbSize must hold the struct size before
    /// the get call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct SKEY
    {
        public uint cbSize;
        public uint dwFlags;
    }

    [DllImport("user32.dll")]
    private static extern bool SystemParametersInfo(UInt32 action, UInt32 param, ref SKEY vparam, UInt32 init);

    const uint SPI_GETSTICKYKEYS = 0x003A;
    const uint SPI_SETSTICKYKEYS = 0x003B;

    /// <summary>
    /// Marshal.SizeOf of two uints gives 8 bytes.
    /// </summary>
    static uint SKEYSize = (UInt32)System.Runtime.InteropServices.Marshal.SizeOf(typeof(PlayerController.SKEY));

    /// <summary>
    /// Setting quitGame first stops Instance from creating a new controller during teardown. The
    /// sticky keys settings saved in InitActions are then written back.
    /// </summary>
    void OnApplicationQuit()
    {
        quitGame = true;
        Destroy(this);
        SystemParametersInfo(SPI_SETSTICKYKEYS, SKEYSize, ref StartupStickyKeys, 0);
    }

    /// <summary>
    /// Holds the user's sticky keys settings as read at startup, for restoring at quit.
    /// </summary>
    static SKEY StartupStickyKeys;
    static bool quitGame = false;

    void InitActions()
    {
        // Maps are looked up by name with throwIfNotFound set, so a renamed map throws here. Only
        // the menu map starts enabled.
        actions = new ControlMap();
        solo = actions.asset.FindActionMap("Game_Solo", true);
        swarm = actions.asset.FindActionMap("Game_Swarm", true);
        menu = actions.asset.FindActionMap("Menu", true);

        menu.Enable();
        solo.Disable();
        swarm.Disable();

        controlTypeMaps = new List<List<InputActionMap>>{
            new List<InputActionMap>{solo, swarm},
            new List<InputActionMap>{solo},
            new List<InputActionMap>{swarm},
            new List<InputActionMap>{menu},
        };

        disabledActions = new List<(InputAction, float)>();

        // Win32 reads cbSize to check the struct size, so it is set before reading.
        StartupStickyKeys.cbSize = SKEYSize;
        SystemParametersInfo(SPI_GETSTICKYKEYS,
                                SKEYSize,
                                ref StartupStickyKeys,
                                0);
        // SKEY is a struct, so tskOn is a copy and StartupStickyKeys keeps the original flags.
        // Clearing these two bits turns off the sticky keys shortcut and its confirmation while
        // keeping the user's other flags.
        SKEY tskOn = StartupStickyKeys;
        const uint SKF_HOTKEYACTIVE = 0x00000004;
        const uint SKF_CONFIRMHOTKEY = 0x00000008;

        tskOn.dwFlags &= ~SKF_HOTKEYACTIVE;
        tskOn.dwFlags &= ~SKF_CONFIRMHOTKEY;

        SystemParametersInfo(SPI_SETSTICKYKEYS, SKEYSize, ref tskOn, 0);
    }

    /// <summary>
    /// Returns null for any value outside the four listed, and callers that loop over the result
    /// would then throw.
    /// </summary>
    List<InputActionMap> GetMaps(ControlType ct)
    {
        switch(ct)
        {
            case ControlType.Game:
                return controlTypeMaps[0];
            case ControlType.Solo:
                return controlTypeMaps[1];
            case ControlType.Swarm:
                return controlTypeMaps[2];
            case ControlType.Menu:
                return controlTypeMaps[3];
            default:
                return null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Example: an entry with 0.5 s and frames of 0.2 s goes to 0.3, then 0.1, then -0.1, so it
        // is handled and removed on the third frame. RemoveAt(i--) keeps the loop on the entry
        // that moves into slot i.
        for (int i = 0; i < disabledActions.Count; i++)
        {
            float newTime = disabledActions[i].Item2 - Time.deltaTime;
            if (newTime <= 0.0f)
            {
                // An action whose map was switched off meanwhile stays off; enabling its map
                // turns it on again.
                if (disabledActions[i].Item1.actionMap.enabled)
                {
                    disabledActions[i].Item1.Enable();
                }
                disabledActions.RemoveAt(i--);
            }
            else
            {
                disabledActions[i] = (disabledActions[i].Item1, newTime);
            }
        }
    }
}
