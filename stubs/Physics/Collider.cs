// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider and MeshCollider (PhysicsModule).
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        static int nextId;

        [NonSerialized] internal readonly int id = ++nextId;
        [SerializeField] internal bool m_Enabled = true;
        [SerializeField] internal bool m_IsTrigger;

        // Not a Behaviour: enabling or disabling sends no messages.
        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        // World-space axis-aligned bounds of the placed shape.
        public Bounds bounds
        {
            get
            {
                // Computed even while the collider is disabled or its object inactive, unlike
                // Unity, which gives empty bounds then.
                WorldShape().Aabb(out Vector3 min, out Vector3 max);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        // The Rigidbody on this object or on the nearest parent that has one.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        internal Shape WorldShape()
        {
            Transform t = transform;
            return MakeShape(t.position, t.rotation, t.lossyScale);
        }

        // The shape placed at a world pose with the given scale.
        internal virtual Shape MakeShape(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            return PlaceBox(Vector3.zero, Vector3.one, position, rotation, scale);
        }

        internal static Vector3 Mul(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        internal static Vector3 Abs(Vector3 v)
        {
            return new Vector3(MathF.Abs(v.x), MathF.Abs(v.y), MathF.Abs(v.z));
        }

        internal static Shape PlaceBox(Vector3 center, Vector3 size, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Vector3 c = position + rotation * Mul(center, scale);
            Vector3 half = Abs(Mul(size, scale)) * 0.5f;
            return Shape.Box(c, rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward, half);
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] internal Vector3 m_Size = Vector3.one;
        [SerializeField] internal Vector3 m_Center;

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        internal override Shape MakeShape(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            return PlaceBox(m_Center, m_Size, position, rotation, scale);
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] internal float m_Radius = 0.5f;
        [SerializeField] internal Vector3 m_Center;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        // The radius follows the largest scale axis.
        internal override Shape MakeShape(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Vector3 c = position + rotation * Mul(m_Center, scale);
            Vector3 s = Abs(scale);
            float r = MathF.Abs(m_Radius) * MathF.Max(s.x, MathF.Max(s.y, s.z));
            return Shape.Round(c, c, r);
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] internal float m_Radius = 0.5f;
        [SerializeField] internal float m_Height = 2f;
        [SerializeField] internal int m_Direction = 1;
        [SerializeField] internal Vector3 m_Center;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        // The height follows the scale of its axis, the radius the larger of the other two; a
        // height below two radii leaves a sphere.
        internal override Shape MakeShape(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Vector3 c = position + rotation * Mul(m_Center, scale);
            Vector3 s = Abs(scale);
            int d = Math.Clamp(m_Direction, 0, 2);
            Vector3 axis = d == 0 ? Vector3.right : d == 1 ? Vector3.up : Vector3.forward;
            float along = d == 0 ? s.x : d == 1 ? s.y : s.z;
            float across = d == 0 ? MathF.Max(s.y, s.z) : d == 1 ? MathF.Max(s.x, s.z) : MathF.Max(s.x, s.y);
            float r = MathF.Abs(m_Radius) * across;
            float halfSegment = MathF.Max(MathF.Abs(m_Height) * along * 0.5f - r, 0f);
            Vector3 w = rotation * axis * halfSegment;
            return Shape.Round(c - w, c + w, r);
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] internal Mesh m_Mesh;

        // Its mesh, or else the mesh of a MeshFilter on the same object.
        internal Mesh CurrentMesh()
        {
            if (m_Mesh != null)
            {
                return m_Mesh;
            }
            MeshFilter filter = GetComponent<MeshFilter>();
            return filter != null ? filter.sharedMesh : null;
        }

        // Plain: the shape is the box of the mesh's bounds, or a unit box without a mesh.
        internal override Shape MakeShape(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Mesh mesh = CurrentMesh();
            if (mesh == null)
            {
                // A MeshCollider with no mesh gets a unit box here, unlike Unity, where it has no
                // shape and touches nothing.
                return base.MakeShape(position, rotation, scale);
            }
            Bounds b = mesh.bounds;
            return PlaceBox(b.center, b.size, position, rotation, scale);
        }
    }
}
