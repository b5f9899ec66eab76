// Stand-in for UnityEngine.Physics and RaycastHit (PhysicsModule): fixed-step integration, triggers, queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's RaycastHit also has point, normal, rigidbody and more; only distance, collider and
    /// transform exist here.
    /// </summary>
    public struct RaycastHit
    {
        internal float m_Distance;
        internal Collider m_Collider;

        public float distance
        {
            get { return m_Distance; }
        }

        public Collider collider
        {
            get { return m_Collider; }
        }

        // The transform of the hit collider's Rigidbody when it has one, else the collider's own.
        public Transform transform
        {
            get
            {
                if (m_Collider == null)
                {
                    return null;
                }
                Rigidbody rb = m_Collider.attachedRigidbody;
                return rb != null ? rb.transform : m_Collider.transform;
            }
        }
    }

    public static class Physics
    {
        /// <summary>
        /// Unity's Physics declares these three masks public; here they are internal.
        /// </summary>
        internal const int IgnoreRaycastLayer = 1 << 2;
        internal const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        internal const int AllLayers = ~0;

        // ignored[a] has bit b set when layers a and b do not collide (kept symmetric).
        static readonly uint[] ignored = new uint[32];
        // Trigger pairs overlapping after the last step, keyed by the two collider ids.
        static Dictionary<long, (Collider a, Collider b)> pairs = new Dictionary<long, (Collider a, Collider b)>();

        struct Entry
        {
            public Collider collider;
            public Shape shape;
            public Vector3 min, max;
            public Rigidbody body;
            public int layer;
            public bool trigger;
        }

        // ---- layer matrix ----

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            IgnoreLayerCollision(layer1, layer2, true);
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
            {
                Debug.LogError("Physics.IgnoreLayerCollision: layer numbers must be between 0 and 31.");
                return;
            }
            if (ignore)
            {
                ignored[layer1] |= 1u << layer2;
                ignored[layer2] |= 1u << layer1;
            }
            else
            {
                ignored[layer1] &= ~(1u << layer2);
                ignored[layer2] &= ~(1u << layer1);
            }
        }

        /// <summary>
        /// Public in Unity's Physics, internal in this stub.
        /// </summary>
        internal static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return (ignored[layer1 & 31] & (1u << (layer2 & 31))) != 0;
        }

        static bool InMask(int layer, int layerMask)
        {
            return layer >= 0 && layer < 32 && (layerMask & (1 << layer)) != 0;
        }

        // ---- queries (triggers are hit too, as with Unity's default settings) ----

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            // Unity's Raycast overloads can also take a QueryTriggerInteraction; this stub has
            // none, so a call cannot choose to skip triggers.
            hitInfo = default;
            float len = MathF.Sqrt(direction.x * direction.x + direction.y * direction.y + direction.z * direction.z);
            if (len < 1e-9f || maxDistance < 0f || float.IsNaN(maxDistance))
            {
                return false;
            }
            Vector3 dir = direction / len;
            bool found = false;
            foreach (Collider c in QueryColliders(layerMask))
            {
                float limit = found ? hitInfo.m_Distance : maxDistance;
                if (PhysicsGeometry.Raycast(c.WorldShape(), origin, dir, limit, out float d) && (!found || d < hitInfo.m_Distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { m_Distance = d, m_Collider = c };
                }
            }
            return found;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            Shape sphere = Shape.Round(position, position, MathF.Abs(radius));
            sphere.Aabb(out Vector3 min, out Vector3 max);
            List<Collider> hits = new List<Collider>();
            foreach (Collider c in QueryColliders(layerMask))
            {
                Shape s = c.WorldShape();
                s.Aabb(out Vector3 cMin, out Vector3 cMax);
                if (PhysicsGeometry.AabbOverlap(min, max, cMin, cMax) && PhysicsGeometry.Overlap(sphere, s))
                {
                    hits.Add(c);
                }
            }
            return hits.ToArray();
        }

        // Whether the two colliders, placed at the given poses (with their own scale and
        // centre), overlap; direction and distance are the least translation of A that parts them.
        public static bool ComputePenetration(Collider colliderA, Vector3 positionA, Quaternion rotationA, Collider colliderB, Vector3 positionB, Quaternion rotationB, out Vector3 direction, out float distance)
        {
            if (colliderA == null)
            {
                throw new ArgumentNullException(nameof(colliderA));
            }
            if (colliderB == null)
            {
                throw new ArgumentNullException(nameof(colliderB));
            }
            Shape a = colliderA.MakeShape(positionA, rotationA, colliderA.transform.lossyScale);
            Shape b = colliderB.MakeShape(positionB, rotationB, colliderB.transform.lossyScale);
            return PhysicsGeometry.Penetration(a, b, out direction, out distance);
        }

        // Enabled colliders on active objects whose layer is in the mask.
        static List<Collider> QueryColliders(int layerMask)
        {
            List<Collider> result = new List<Collider>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!Object.IsAlive(go) || !go.activeInHierarchy || !InMask(go.layer, layerMask))
                {
                    continue;
                }
                foreach (Component comp in go.components)
                {
                    if (comp is Collider c && !c.destroyed && c.m_Enabled)
                    {
                        result.Add(c);
                    }
                }
            }
            return result;
        }

        // ---- the fixed step ----

        // Called by the core after each FixedUpdate step.
        internal static void Simulate(float dt)
        {
            // Unity's Physics.Simulate is public; here it is internal.
            List<GameObject> objects = new List<GameObject>(Engine.LiveObjects());
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (GameObject go in objects)
            {
                if (!Object.IsAlive(go) || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component comp in go.components)
                {
                    if (comp is Rigidbody rb && !rb.destroyed)
                    {
                        bodies.Add(rb);
                    }
                }
            }
            foreach (Rigidbody rb in bodies)
            {
                rb.Integrate(dt);
            }
            UpdateTriggers(objects);
        }

        /// <summary>
        /// Only OnTriggerEnter and OnTriggerExit are sent here; Unity also sends OnTriggerStay on
        /// each physics step while a pair keeps overlapping.
        /// </summary>
        static void UpdateTriggers(List<GameObject> objects)
        {
            List<Entry> entries = new List<Entry>();
            foreach (GameObject go in objects)
            {
                if (!Object.IsAlive(go) || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component comp in go.components)
                {
                    if (comp is Collider c && !c.destroyed && c.m_Enabled)
                    {
                        Entry e = new Entry { collider = c, shape = c.WorldShape(), layer = go.layer, trigger = c.m_IsTrigger };
                        e.shape.Aabb(out e.min, out e.max);
                        // A plain null for "no body", so reference comparisons below are exact.
                        Rigidbody rb = c.attachedRigidbody;
                        e.body = rb != null ? rb : null;
                        entries.Add(e);
                    }
                }
            }

            Dictionary<long, (Collider a, Collider b)> current = new Dictionary<long, (Collider a, Collider b)>();
            for (int i = 0; i < entries.Count; i++)
            {
                Entry a = entries[i];
                for (int j = i + 1; j < entries.Count; j++)
                {
                    Entry b = entries[j];
                    if (!a.trigger && !b.trigger)
                    {
                        continue;
                    }
                    if (a.body is null && b.body is null)
                    {
                        continue;
                    }
                    if (ReferenceEquals(a.body, b.body))
                    {
                        continue;
                    }
                    if (GetIgnoreLayerCollision(a.layer, b.layer))
                    {
                        continue;
                    }
                    if (!PhysicsGeometry.AabbOverlap(a.min, a.max, b.min, b.max) || !PhysicsGeometry.Overlap(a.shape, b.shape))
                    {
                        continue;
                    }
                    current[Key(a.collider, b.collider)] = (a.collider, b.collider);
                }
            }

            // Pairs that parted while both stay enabled on active objects get OnTriggerExit. As in
            // Unity, a collider that is disabled, deactivated or destroyed inside a trigger sends no
            // exit: the pair is just forgotten (and a later re-enable enters again).
            List<(Collider a, Collider b)> exits = new List<(Collider a, Collider b)>();
            foreach (KeyValuePair<long, (Collider a, Collider b)> kv in pairs)
            {
                if (!current.ContainsKey(kv.Key) && Participates(kv.Value.a) && Participates(kv.Value.b))
                {
                    exits.Add(kv.Value);
                }
            }
            List<(Collider a, Collider b)> enters = new List<(Collider a, Collider b)>();
            foreach (KeyValuePair<long, (Collider a, Collider b)> kv in current)
            {
                if (!pairs.ContainsKey(kv.Key))
                {
                    enters.Add(kv.Value);
                }
            }
            pairs = current;

            foreach ((Collider a, Collider b) p in exits)
            {
                Notify(p.a, p.b, "OnTriggerExit");
                Notify(p.b, p.a, "OnTriggerExit");
            }
            foreach ((Collider a, Collider b) p in enters)
            {
                Notify(p.a, p.b, "OnTriggerEnter");
                Notify(p.b, p.a, "OnTriggerEnter");
            }
        }

        static bool Participates(Collider c)
        {
            return Object.IsAlive(c) && c.m_Enabled && Object.IsAlive(c.gameObject) && c.gameObject.activeInHierarchy;
        }

        static long Key(Collider a, Collider b)
        {
            int lo = Math.Min(a.id, b.id), hi = Math.Max(a.id, b.id);
            return ((long)lo << 32) | (uint)hi;
        }

        // Sends the message to the collider's object, and to its Rigidbody's object when that
        // is another one. Scripts may have destroyed or deactivated either side meanwhile.
        static void Notify(Collider self, Collider other, string message)
        {
            if (!Object.IsAlive(self) || !Object.IsAlive(other))
            {
                return;
            }
            GameObject go = self.gameObject;
            Rigidbody rb = self.attachedRigidbody;
            Send(go, message, other);
            if (rb != null && !ReferenceEquals(rb.gameObject, go))
            {
                Send(rb.gameObject, message, other);
            }
        }

        static void Send(GameObject go, string message, Collider other)
        {
            if (!Object.IsAlive(go) || !go.activeInHierarchy)
            {
                return;
            }
            try
            {
                Engine.SendMessageToObject(go, message, other);
            }
            catch (Exception e)
            {
                Engine.ReportException(e);
            }
        }

        // For tests: all layers collide again and no trigger pair is remembered.
        internal static void Reset()
        {
            Array.Clear(ignored, 0, ignored.Length);
            pairs = new Dictionary<long, (Collider a, Collider b)>();
        }
    }
}
