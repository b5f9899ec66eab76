// Stand-in for the Input System's OnScreen and EnhancedTouch namespaces: the scripts only name them in `using` lines.

namespace UnityEngine.InputSystem.OnScreen
{
    // A namespace exists only through a type in it; this one stays empty.
    internal static class NamespaceAnchor
    {
    }
}

namespace UnityEngine.InputSystem.EnhancedTouch
{
    internal static class NamespaceAnchor
    {
    }
}
