// Stand-in for the Input System's actions (Unity.InputSystem): InputActionAsset, InputActionMap, InputAction, rebinding.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        internal readonly List<InputActionMap> maps = new List<InputActionMap>();

        public InputActionAsset()
        {
            InputRuntime.RegisterAsset(this);
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            foreach (InputActionMap map in maps)
            {
                // Only names match here, case-insensitively, while Unity's FindActionMap also
                // accepts a map's ID, which FromJson never reads.
                if (InputAction.Matches(map.name, nameOrId)) return map;
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException("Cannot find action map '" + nameOrId + "' in asset '" + name + "'", nameof(nameOrId));
            }
            return null;
        }

        // Reads the .inputactions JSON shape: name, maps[name, actions[name, type, expectedControlType]].
        // Bindings are not read: device input comes from the host by action name.
        public static InputActionAsset FromJson(string json)
        {
            if (json == null) throw new ArgumentNullException(nameof(json));
            JsonDocumentOptions options = new JsonDocumentOptions
            {
                AllowTrailingCommas = true,
                CommentHandling = JsonCommentHandling.Skip,
            };
            using JsonDocument doc = JsonDocument.Parse(json, options);
            JsonElement root = doc.RootElement;
            InputActionAsset asset = new InputActionAsset();
            asset.name = ReadString(root, "name") ?? "";
            if (root.TryGetProperty("maps", out JsonElement mapsElement))
            {
                foreach (JsonElement mapElement in mapsElement.EnumerateArray())
                {
                    InputActionMap map = new InputActionMap(asset, ReadString(mapElement, "name"));
                    if (mapElement.TryGetProperty("actions", out JsonElement actionsElement))
                    {
                        foreach (JsonElement actionElement in actionsElement.EnumerateArray())
                        {
                            map.actions.Add(new InputAction(map, ReadString(actionElement, "name"),
                                ReadString(actionElement, "type"), ReadString(actionElement, "expectedControlType")));
                        }
                    }
                    asset.maps.Add(map);
                }
            }
            return asset;
        }

        static string ReadString(JsonElement element, string property)
        {
            if (element.TryGetProperty(property, out JsonElement value) && value.ValueKind == JsonValueKind.String)
            {
                return value.GetString();
            }
            return null;
        }
    }

    public sealed class InputActionMap
    {
        internal readonly InputActionAsset asset;
        internal readonly List<InputAction> actions = new List<InputAction>();

        internal InputActionMap(InputActionAsset asset, string name)
        {
            this.asset = asset;
            this.name = name ?? "";
        }

        public string name { get; }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            foreach (InputAction action in actions)
            {
                // Only names match here, while Unity's FindAction also accepts an action's ID.
                if (InputAction.Matches(action.name, actionNameOrId)) return action;
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException("No action '" + actionNameOrId + "' in action map '" + name + "'", nameof(actionNameOrId));
            }
            return null;
        }

        // True while any of its actions is enabled.
        public bool enabled
        {
            get { return actions.Exists(a => a.enabled); }
        }

        public void Enable()
        {
            foreach (InputAction action in actions) action.Enable();
        }

        public void Disable()
        {
            foreach (InputAction action in actions) action.Disable();
        }
    }

    public sealed class InputAction
    {
        internal enum Phase { Disabled, Waiting, Started, Performed }

        internal readonly InputActionMap map;
        internal readonly bool isButton;
        internal readonly object defaultValue;
        internal object controlValue;   // what the device reports
        internal object value;          // the action's current value
        internal Phase phase = Phase.Disabled;

        internal InputAction(InputActionMap map, string name, string type, string expectedControlType)
        {
            this.map = map;
            this.name = name ?? "";
            // A missing type counts as a button here, while Unity's default action type is Value.
            isButton = type == null || string.Equals(type, "Button", StringComparison.OrdinalIgnoreCase);
            switch (expectedControlType)
            {
                case "Vector3":
                    defaultValue = Vector3.zero;
                    break;
                case "Vector2":
                    defaultValue = Vector2.zero;
                    break;
                default:
                    defaultValue = 0f;
                    break;
            }
            controlValue = defaultValue;
            value = defaultValue;
        }

        public string name { get; }

        public InputActionMap actionMap
        {
            get { return map; }
        }

        public bool enabled
        {
            get { return phase != Phase.Disabled; }
        }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        internal Type valueType
        {
            get { return defaultValue.GetType(); }
        }

        public void Enable()
        {
            if (phase != Phase.Disabled) return;
            phase = Phase.Waiting;
            value = defaultValue;
            // Value actions check their control's current state on the next input update.
            if (!isButton) InputRuntime.QueueInitialStateCheck(this);
        }

        public void Disable()
        {
            if (phase == Phase.Disabled) return;
            bool inProgress = phase == Phase.Started || phase == Phase.Performed;
            phase = Phase.Disabled;
            value = defaultValue;
            // Disabling an action in progress cancels it.
            if (inProgress) Raise(canceled);
        }

        // Runs the phase machine on the current control value (only while enabled).
        internal void Process()
        {
            if (phase == Phase.Disabled) return;
            bool actuated = IsActuated(controlValue);
            if (actuated)
            {
                bool changed = !Equals(value, controlValue);
                value = controlValue;
                if (phase == Phase.Waiting)
                {
                    phase = Phase.Started;
                    Raise(started);
                    if (phase == Phase.Started)
                    {
                        phase = Phase.Performed;
                        Raise(performed);
                    }
                }
                else if (!isButton && phase == Phase.Performed && changed)
                {
                    Raise(performed);
                }
            }
            else if (phase == Phase.Started || phase == Phase.Performed)
            {
                phase = Phase.Waiting;
                value = defaultValue;
                Raise(canceled);
            }
        }

        bool IsActuated(object v)
        {
            switch (v)
            {
                case float f:
                    // A button here releases as soon as its value drops below 0.5. Unity keeps a
                    // pressed button held until it falls under the release point, by default 0.75
                    // of the press point, which is 0.375.
                    return isButton ? f >= 0.5f : f != 0f;
                case Vector2 v2:
                    return v2.sqrMagnitude > 0f;
                case Vector3 v3:
                    return v3.sqrMagnitude > 0f;
                default:
                    return false;
            }
        }

        // Each listener runs on its own, as in Unity: an exception is logged and the rest still run.
        void Raise(Action<CallbackContext> handlers)
        {
            if (handlers == null) return;
            CallbackContext context = new CallbackContext(this, value);
            foreach (Delegate d in handlers.GetInvocationList())
            {
                try
                {
                    ((Action<CallbackContext>)d)(context);
                }
                catch (Exception e)
                {
                    Engine.ReportException(e);
                }
            }
        }

        internal static bool Matches(string name, string nameOrId)
        {
            return string.Equals(name, nameOrId, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            return map.name + "/" + name;
        }

        public struct CallbackContext
        {
            readonly InputAction source;
            readonly object snapshot;

            internal CallbackContext(InputAction source, object snapshot)
            {
                this.source = source;
                this.snapshot = snapshot;
            }

            public TValue ReadValue<TValue>() where TValue : struct
            {
                if (source == null || snapshot == null) return default;
                if (snapshot is TValue v) return v;
                throw new InvalidOperationException("Cannot read value of type " + typeof(TValue).Name + " from action '" + source
                    + "', whose value is a " + snapshot.GetType().Name);
            }
        }
    }

    public static class InputActionRebindingExtensions
    {
        // An enabled action cannot be rebound. No binding changes here (input reaches the actions by
        // name): the next button pressed completes the operation.
        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
        {
            if (action.enabled) throw new InvalidOperationException("Cannot rebind action '" + action + "' while it is enabled");
            return new RebindingOperation(action, bindingIndex);
        }

        public sealed class RebindingOperation
        {
            internal readonly InputAction action;
            internal readonly int bindingIndex;
            internal readonly List<string> excludedPaths = new List<string>();
            internal float matchWait;
            Action<RebindingOperation> onComplete;
            IDisposable listening;

            internal RebindingOperation(InputAction action, int bindingIndex)
            {
                this.action = action;
                this.bindingIndex = bindingIndex;
            }

            public RebindingOperation WithControlsExcluding(string path)
            {
                // Start never consults the stored paths, so an excluded control still completes
                // the operation, whereas Unity skips controls that match.
                excludedPaths.Add(path);
                return this;
            }

            public RebindingOperation OnMatchWaitForAnother(float seconds)
            {
                // The wait is stored but Start completes on the first press, whereas Unity waits
                // this long for a better match before completing.
                matchWait = seconds;
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                onComplete = callback;
                return this;
            }

            // Nothing here cancels an operation.
            public RebindingOperation OnCancel(Action<RebindingOperation> callback)
            {
                return this;
            }

            public RebindingOperation Start()
            {
                listening = InputSystem.onAnyButtonPress.Call(_ =>
                {
                    listening.Dispose();
                    onComplete?.Invoke(this);
                });
                return this;
            }

            public void Dispose()
            {
                listening?.Dispose();
                listening = null;
            }
        }
    }
}
