// Stand-in for the Input System's update (Unity.InputSystem): host input queued between frames and delivered at the frame's start.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Queues input from the host and applies it in BeginFrame, so it reaches actions at the start
    /// of the next frame: a tapped action is released at the following BeginFrame, and each value
    /// goes to every action with the same name and value type, but only enabled actions react to
    /// it. Unlike Unity's Input System, which feeds device controls through each action's bindings,
    /// this stub gives each action name its own button and ignores bindings.
    /// </summary>
    internal static class InputRuntime
    {
        enum Kind { Press, Hold, Release, Move, Key }

        readonly struct Queued
        {
            internal readonly Kind kind;
            internal readonly string name;
            internal readonly Vector3 move;
            internal readonly KeyCode key;

            internal Queued(Kind kind, string name, Vector3 move, KeyCode key)
            {
                this.kind = kind;
                this.name = name;
                this.move = move;
                this.key = key;
            }
        }

        const string MoveAction = "move";

        static readonly List<Queued> queue = new List<Queued>();
        static readonly List<InputActionAsset> assets = new List<InputActionAsset>();
        static readonly List<InputAction> initialChecks = new List<InputAction>();
        static readonly List<string> tapped = new List<string>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly List<ButtonControl> pressedThisFrame = new List<ButtonControl>();
        static readonly List<KeyControl> tappedKeys = new List<KeyControl>();
        // One button per action name: the control the host presses for that action.
        static readonly Dictionary<string, ButtonControl> actionButtons = new Dictionary<string, ButtonControl>(StringComparer.OrdinalIgnoreCase);

        internal static bool anyKeyDown;

        // ---- Host side: queue input for the next frame ----

        // Press now and release at the next frame's BeginFrame: a tap lasts one frame.
        internal static void PressAction(string name)
        {
            queue.Add(new Queued(Kind.Press, name, Vector3.zero, default));
        }

        internal static void HoldAction(string name)
        {
            queue.Add(new Queued(Kind.Hold, name, Vector3.zero, default));
        }

        internal static void ReleaseAction(string name)
        {
            queue.Add(new Queued(Kind.Release, name, Vector3.zero, default));
        }

        // The value of the action named "move" (Vector3.zero lets go).
        internal static void SetMove(Vector3 value)
        {
            queue.Add(new Queued(Kind.Move, MoveAction, value, default));
        }

        internal static void PressKey(KeyCode key)
        {
            queue.Add(new Queued(Kind.Key, null, Vector3.zero, key));
        }

        // ---- Frame hooks, called by the core's frame loop ----

        internal static void BeginFrame()
        {
            assets.RemoveAll(a => a == null);

            // Taps from the last frame let go first.
            string[] releases = tapped.ToArray();
            tapped.Clear();
            foreach (string name in releases) SetButton(name, false);

            // Value actions enabled since the last update pick up their control's state.
            InputAction[] checks = initialChecks.ToArray();
            initialChecks.Clear();
            foreach (InputAction action in checks)
            {
                if (action.map.asset != null) action.Process();
            }

            Queued[] events = queue.ToArray();
            queue.Clear();
            List<InputControl> presses = new List<InputControl>();
            foreach (Queued e in events)
            {
                switch (e.kind)
                {
                    case Kind.Press:
                    case Kind.Hold:
                        if (e.kind == Kind.Press) tapped.Add(e.name);
                        if (SetButton(e.name, true)) presses.Add(ActionButton(e.name));
                        break;
                    case Kind.Release:
                        SetButton(e.name, false);
                        break;
                    case Kind.Move:
                        Deliver(e.name, e.move);
                        break;
                    case Kind.Key:
                        KeyControl key = Keyboard.current.GetKey(e.key);
                        keysDown.Add(e.key);
                        anyKeyDown = true;
                        if (!key.pressed) presses.Add(key);
                        key.pressed = true;
                        key.pressedThisFrame = true;
                        pressedThisFrame.Add(key);
                        tappedKeys.Add(key);
                        break;
                }
            }

            foreach (InputControl control in presses) InputSystem.RaiseAnyButtonPress(control);
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            anyKeyDown = false;
            foreach (ButtonControl control in pressedThisFrame) control.pressedThisFrame = false;
            pressedThisFrame.Clear();
            // Keys are released when the frame ends, so a key pressed through PressKey is down for
            // that one frame only. A real keyboard key stays pressed until the device reports its
            // release.
            foreach (KeyControl key in tappedKeys) key.pressed = false;
            tappedKeys.Clear();
        }

        // Forgets everything (for tests).
        internal static void Reset()
        {
            queue.Clear();
            assets.Clear();
            initialChecks.Clear();
            tapped.Clear();
            keysDown.Clear();
            pressedThisFrame.Clear();
            tappedKeys.Clear();
            actionButtons.Clear();
            anyKeyDown = false;
            Keyboard.current = new Keyboard();
            Gamepad.current = null;
            InputSystem.ClearListeners();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            EventSystem.ResetAll();
        }

        // ---- Used by the input stand-in ----

        internal static bool IsKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        internal static void RegisterAsset(InputActionAsset asset)
        {
            assets.Add(asset);
        }

        internal static void QueueInitialStateCheck(InputAction action)
        {
            if (!initialChecks.Contains(action)) initialChecks.Add(action);
        }

        // Sets the action's button; returns true if this is a new press.
        static bool SetButton(string name, bool down)
        {
            ButtonControl button = ActionButton(name);
            bool newPress = down && !button.pressed;
            button.pressed = down;
            if (newPress)
            {
                anyKeyDown = true;
                button.pressedThisFrame = true;
                pressedThisFrame.Add(button);
            }
            Deliver(name, down ? 1f : 0f);
            return newPress;
        }

        static ButtonControl ActionButton(string name)
        {
            if (!actionButtons.TryGetValue(name, out ButtonControl button))
            {
                button = new ButtonControl(name);
                actionButtons[name] = button;
            }
            return button;
        }

        // Gives the value to every action of that name in the live assets. Only actions enabled when
        // the input arrives react to it, so a callback that enables another map does not pass it on.
        static void Deliver(string name, object value)
        {
            List<InputAction> targets = new List<InputAction>();
            foreach (InputActionAsset asset in assets)
            {
                if (asset == null) continue;
                foreach (InputActionMap map in asset.maps)
                {
                    foreach (InputAction action in map.actions)
                    {
                        if (string.Equals(action.name, name, StringComparison.OrdinalIgnoreCase) && action.valueType == value.GetType())
                        {
                            targets.Add(action);
                        }
                    }
                }
            }
            bool[] wasEnabled = new bool[targets.Count];
            for (int i = 0; i < targets.Count; i++)
            {
                wasEnabled[i] = targets[i].enabled;
                targets[i].controlValue = value;
            }
            for (int i = 0; i < targets.Count; i++)
            {
                if (wasEnabled[i]) targets[i].Process();
            }
        }
    }
}
