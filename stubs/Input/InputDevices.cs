// Stand-in for the Input System's devices and controls (Unity.InputSystem): Gamepad, Keyboard, ButtonControl, InputSystem.onAnyButtonPress.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal readonly string controlName;

        internal InputControl(string name)
        {
            controlName = name;
        }

        public override string ToString()
        {
            // This gives the bare name here, for example "Alpha0" for the keyboard's digit-0 key,
            // while Unity's gives the control's layout and path.
            return controlName;
        }
    }

    public abstract class InputDevice : InputControl
    {
        internal InputDevice(string name = null) : base(name)
        {
        }
    }

    // No gamepad is attached on this machine, so current stays null; the type and its buttons exist.
    public abstract class Gamepad : InputDevice
    {
        public static Gamepad current { get; internal set; }

        /// <summary>
        /// Nothing assigns these, so on any instance they read null, while on a Unity gamepad each
        /// one is a live control.
        /// </summary>
        public ButtonControl buttonNorth { get; }
        public ButtonControl buttonSouth { get; }
        public ButtonControl buttonEast { get; }
        public ButtonControl buttonWest { get; }
        public ButtonControl startButton { get; }
    }

    public class Keyboard : InputDevice
    {
        readonly Dictionary<KeyCode, KeyControl> keys = new Dictionary<KeyCode, KeyControl>();

        internal Keyboard() : base("Keyboard")
        {
        }

        /// <summary>
        /// A keyboard is set here from the start, while Unity's Keyboard.current is null until a
        /// keyboard is added.
        /// </summary>
        public static Keyboard current { get; internal set; } = new Keyboard();

        public KeyControl digit0Key
        {
            get { return GetKey(KeyCode.Alpha0); }
        }

        internal KeyControl GetKey(KeyCode key)
        {
            if (!keys.TryGetValue(key, out KeyControl control))
            {
                control = new KeyControl(key);
                keys[key] = control;
            }
            return control;
        }
    }

    /// <summary>
    /// This enum has no members here, while Unity's lists None, Began, Moved, Ended, Canceled and
    /// Stationary.
    /// </summary>
    public enum TouchPhase
    {
    }

    public static class InputSystem
    {
        static readonly ButtonPressSource anyButtonPress = new ButtonPressSource();

        public static IObservable<InputControl> onAnyButtonPress
        {
            get { return anyButtonPress; }
        }

        internal static void RaiseAnyButtonPress(InputControl control)
        {
            anyButtonPress.Raise(control);
        }

        internal static void ClearListeners()
        {
            anyButtonPress.observers.Clear();
        }

        sealed class ButtonPressSource : IObservable<InputControl>
        {
            internal readonly List<IObserver<InputControl>> observers = new List<IObserver<InputControl>>();

            public IDisposable Subscribe(IObserver<InputControl> observer)
            {
                observers.Add(observer);
                return new Subscription(this, observer);
            }

            internal void Raise(InputControl control)
            {
                foreach (IObserver<InputControl> observer in observers.ToArray())
                {
                    if (!observers.Contains(observer)) continue;
                    try
                    {
                        observer.OnNext(control);
                    }
                    catch (Exception e)
                    {
                        Engine.ReportException(e);
                    }
                }
            }

            sealed class Subscription : IDisposable
            {
                ButtonPressSource source;
                readonly IObserver<InputControl> observer;

                internal Subscription(ButtonPressSource source, IObserver<InputControl> observer)
                {
                    this.source = source;
                    this.observer = observer;
                }

                public void Dispose()
                {
                    source?.observers.Remove(observer);
                    source = null;
                }
            }
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl
    {
        internal bool pressed;
        internal bool pressedThisFrame;

        internal ButtonControl(string name) : base(name)
        {
        }

        public bool isPressed
        {
            get { return pressed; }
        }

        public bool wasPressedThisFrame
        {
            get { return pressedThisFrame; }
        }
    }

    public class KeyControl : ButtonControl
    {
        internal KeyControl(KeyCode key) : base(key.ToString())
        {
        }
    }
}

namespace UnityEngine.InputSystem.Utilities
{
    public static class Observable
    {
        public static IDisposable Call<TValue>(this IObservable<TValue> source, Action<TValue> action)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (action == null) throw new ArgumentNullException(nameof(action));
            return source.Subscribe(new CallObserver<TValue>(action));
        }

        sealed class CallObserver<TValue> : IObserver<TValue>
        {
            readonly Action<TValue> action;

            internal CallObserver(Action<TValue> action)
            {
                this.action = action;
            }

            public void OnNext(TValue value)
            {
                action(value);
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }
    }
}
