// Stand-in for the legacy UnityEngine.Input, KeyCode, Cursor and CursorLockMode (UnityEngine.InputLegacyModule, CoreModule).

namespace UnityEngine
{
    public static class Input
    {
        // True during the frame the host pressed that key.
        public static bool GetKeyDown(KeyCode key)
        {
            return InputSystem.InputRuntime.IsKeyDown(key);
        }

        // True during a frame in which any key or button was pressed.
        public static bool anyKeyDown
        {
            get { return InputSystem.InputRuntime.anyKeyDown; }
        }
    }

    public enum KeyCode
    {
        Space = 32,
        Minus = 45,
        Alpha0 = 48,
        Alpha8 = 56,
        Equals = 61,
        BackQuote = 96,
        G = 103,
        M = 109,
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;

        public static bool visible { get; set; } = true;
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
    }
}
