// Stand-in for Unity.VisualScripting's ComponentHolderProtocol (com.unity.visualscripting): component lookup on any Object.
namespace Unity.VisualScripting
{
    public static class ComponentHolderProtocol
    {
        public static T GetComponentInChildren<T>(this UnityEngine.Object uo)
        {
            if (uo is UnityEngine.GameObject go) return go.GetComponentInChildren<T>();
            if (uo is UnityEngine.Component c) return c.GetComponentInChildren<T>();
            return default;
        }
    }
}
