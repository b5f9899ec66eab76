// Stand-in for UnityEngine.LayerMask (UnityEngine.CoreModule): layer bits and the project's layer names.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        internal static readonly Dictionary<string, int> names = new Dictionary<string, int>();
        private int m_Mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { m_Mask = intVal };
        }

        /// <summary>
        /// Names come only from the host's registrations, not from project settings as in Unity,
        /// and an unknown name gives -1.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            return names.TryGetValue(layerName, out int layer) ? layer : -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
