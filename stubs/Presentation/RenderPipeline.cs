// Stand-in for UnityEngine.Rendering.ShadowCastingMode and URP's ScriptableRendererFeature: plain data.
namespace UnityEngine.Rendering
{
    /// <summary>
    /// Lacks Unity's TwoSided and ShadowsOnly values.
    /// </summary>
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class ScriptableRendererFeature : ScriptableObject
    {
        [SerializeField] private bool m_Active = true;

        public bool isActive
        {
            get { return m_Active; }
        }

        public void SetActive(bool active)
        {
            m_Active = active;
        }
    }
}
