// Stand-in for UnityEngine.Camera, CameraClearFlags and Light (UnityEngine.CoreModule): perspective maths for real, the rest data.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.LiveObjects())
                {
                    if (!go.activeInHierarchy || !go.CompareTag("MainCamera")) continue;
                    foreach (Component c in go.components)
                    {
                        if (c is Camera cam && !cam.destroyed && cam.enabled) return cam;
                    }
                }
                return null;
            }
        }

        // Vertical field of view in degrees.
        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        public CameraClearFlags clearFlags
        {
            get { return m_ClearFlags; }
            set { m_ClearFlags = value; }
        }

        // Width over height of the screen the camera renders to.
        internal float aspect
        {
            get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 16f / 9f; }
        }

        // x, y in 0..1 across the view; z is the depth in world units in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 d = position - t.position;
            float x = Vector3.Dot(d, t.right), y = Vector3.Dot(d, t.up), z = Vector3.Dot(d, t.forward);
            float tanHalf = System.MathF.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(
                0.5f + 0.5f * x / (z * tanHalf * aspect),
                0.5f + 0.5f * y / (z * tanHalf),
                z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            float tanHalf = System.MathF.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = position.z;
            float x = (position.x * 2f - 1f) * z * tanHalf * aspect;
            float y = (position.y * 2f - 1f) * z * tanHalf;
            return t.position + t.right * x + t.up * y + t.forward * z;
        }
    }

    public class Light : Behaviour
    {
    }
}
