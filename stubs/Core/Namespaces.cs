// Stand-in for UnityEngine.UIElements and JetBrains.Annotations: the scripts only name them in `using` lines,
// so each holds one internal placeholder that makes the namespace exist.
namespace UnityEngine.UIElements
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace JetBrains.Annotations
{
    internal static class NamespacePlaceholder
    {
    }
}
