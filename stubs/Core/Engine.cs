// Stand-in for the Unity player's object world: registry, lifecycle messages, cloning, destruction, frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Exception> errors = new List<Exception>();
        internal static System.IO.TextWriter log = Console.Error;
        internal static int assetDepth;
        internal static string targetScene = "";
        internal static bool quitRequested;
        internal static bool inFrame;

        private static int deferDepth;
        private static readonly List<Component> pending = new List<Component>();
        private static readonly List<Component> pendingStart = new List<Component>();
        private static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        private static readonly List<CoroutineState> coroutines = new List<CoroutineState>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> messageCache = new Dictionary<(Type, string, int), MethodInfo>();
        private static float fixedAccumulator;

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(o => !o.destroyed).ToArray();
        }

        internal static void Register(GameObject go)
        {
            if (assetDepth > 0)
            {
                go.isAsset = true;
                return;
            }
            go.sceneName = targetScene;
            objects.Add(go);
        }

        internal static void ReportException(Exception e)
        {
            if (e is TargetInvocationException tie && tie.InnerException != null) e = tie.InnerException;
            errors.Add(e);
            log?.WriteLine("Exception: " + e);
        }

        internal static Component CreateComponent(Type type)
        {
            return (Component)Activator.CreateInstance(type, true);
        }

        // ---- messages ----
        private static MethodInfo FindMessage(Type type, string message, int argCount)
        {
            var key = (type, message, argCount);
            if (messageCache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != message || m.IsGenericMethodDefinition) continue;
                    int count = m.GetParameters().Length;
                    if (count == argCount || count == 0)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            messageCache[key] = found;
            return found;
        }

        internal static void Invoke(Component c, string message, params object[] args)
        {
            MethodInfo m = FindMessage(c.GetType(), message, args.Length);
            if (m == null) return;
            object[] callArgs = m.GetParameters().Length == 0 ? null : args;
            try
            {
                object result = m.Invoke(c, callArgs);
                if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (Exception e)
            {
                ReportException(e);
            }
        }

        internal static void SendMessageToObject(GameObject go, string message, params object[] args)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!c.destroyed && !go.destroyed) Invoke(c, message, args);
            }
        }

        internal static void Broadcast(string message, params object[] args)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (go.activeInHierarchy) SendMessageToObject(go, message, args);
            }
        }

        // ---- lifecycle ----
        internal static void BeginDefer()
        {
            deferDepth++;
        }

        internal static void EndDefer()
        {
            if (--deferDepth > 0) return;
            while (pending.Count > 0)
            {
                Component[] batch = pending.ToArray();
                pending.Clear();
                foreach (Component c in batch) ActivateNow(c);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            Activate(c);
        }

        private static void Activate(Component c)
        {
            if (c.owner == null || c.owner.isAsset) return;
            if (deferDepth > 0)
            {
                if (!pending.Contains(c)) pending.Add(c);
                return;
            }
            ActivateNow(c);
        }

        private static void ActivateNow(Component c)
        {
            GameObject go = c.owner;
            if (c.destroyed || go == null || go.isAsset || !go.activeInHierarchy) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Invoke(c, "Awake");
            }
            if (c.destroyed || !go.activeInHierarchy) return;
            if (c.IsEnabledSelf && !c.enabledCalled)
            {
                c.enabledCalled = true;
                Invoke(c, "OnEnable");
                if (!c.started) pendingStart.Add(c);
            }
        }

        private static void Deactivate(Component c)
        {
            if (!c.enabledCalled) return;
            c.enabledCalled = false;
            Invoke(c, "OnDisable");
        }

        internal static void RefreshEnabled(Behaviour b)
        {
            if (b.owner == null || b.owner.isAsset || !b.owner.activeInHierarchy) return;
            if (b.IsEnabledSelf)
            {
                if (b.awoken || deferDepth == 0) Activate(b);
            }
            else
            {
                Deactivate(b);
            }
        }

        internal static void HierarchyActivityChanged(GameObject root, bool nowActive)
        {
            if (root.isAsset) return;
            foreach (GameObject go in root.SelfAndDescendants().ToArray())
            {
                if (go.activeInHierarchy != nowActive) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (nowActive) Activate(c);
                    else Deactivate(c);
                }
            }
        }

        private static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                Component[] batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (Component c in batch)
                {
                    if (c.destroyed || c.started || !c.enabledCalled) continue;
                    c.started = true;
                    Invoke(c, "Start");
                }
            }
        }

        private static void RunPhase(string message)
        {
            foreach (GameObject go in LiveObjects())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c.destroyed || go.destroyed || !c.started || !c.enabledCalled) continue;
                    Invoke(c, message);
                }
            }
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object obj, float delay)
        {
            if (!obj) return;
            destroyQueue.Add((obj, Time.time + Math.Max(0f, delay)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                GameObject[] all = go.SelfAndDescendants().ToArray();
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToArray()) Deactivate(c);
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c.awoken && !c.destroyed) Invoke(c, "OnDestroy");
                    }
                }
                go.transform.DetachFromParent();
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                    objects.Remove(g);
                }
                return;
            }
            if (obj is Component comp)
            {
                // A request to destroy a Transform is silently ignored here; Unity also leaves it
                // in place but logs an error.
                if (comp is Transform) return;
                Deactivate(comp);
                if (comp.awoken) Invoke(comp, "OnDestroy");
                comp.destroyed = true;
                comp.owner?.components.Remove(comp);
                return;
            }
            // Other objects, a ScriptableObject among them, are only marked destroyed, with no
            // OnDisable or OnDestroy; Unity sends both to a ScriptableObject.
            obj.destroyed = true;
        }

        private static void ProcessDestroyQueue()
        {
            for (int i = 0; i < destroyQueue.Count; i++)
            {
                if (destroyQueue[i].due > Time.time) continue;
                Object obj = destroyQueue[i].obj;
                destroyQueue.RemoveAt(i--);
                DestroyNow(obj);
            }
        }

        // ---- cloning (Instantiate) ----
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (original is ScriptableObject so)
            {
                // The copy gets no Awake or OnEnable here, while Unity's Instantiate of a
                // ScriptableObject runs both.
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                map[so] = copy;
                CopyFields(so, copy, map, 0);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) throw new ArgumentException("Cannot instantiate " + original.GetType().Name);
            BeginDefer();
            GameObject root;
            try
            {
                root = CloneHierarchy(source, map);
                root.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                {
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
                }
                Transform t = root.transform;
                if (parent != null)
                {
                    t.AttachTo(parent);
                    if (worldPositionStays && position == null)
                    {
                        t.position = source.transform.position;
                        t.rotation = source.transform.rotation;
                    }
                }
                else if (position == null)
                {
                    t.localPosition = source.transform.position;
                    t.localRotation = source.transform.rotation;
                }
                if (position != null)
                {
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                foreach (GameObject go in root.SelfAndDescendants())
                {
                    foreach (Component c in go.components) Activate(c);
                }
            }
            finally
            {
                EndDefer();
            }
            return original is GameObject ? root : map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.SetActiveSilently(source.activeSelf);
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            if (source.transform is RectTransform) go.AddComponent(typeof(RectTransform));
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = CreateComponent(c.GetType());
                go.AttachComponent(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                CloneHierarchy(child.gameObject, map).transform.AttachTo(go.transform);
            }
            return go;
        }

        private static bool IsStubType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        private static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
            if (IsStubType(f.DeclaringType)) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.IsDefined(typeof(SerializeReference), false);
        }

        private static bool IsSerializableClass(Type t)
        {
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t);
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = source.GetType(); t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerializedField(f)) continue;
                    bool byReference = f.IsDefined(typeof(SerializeReference), false);
                    if (TryConvert(f.GetValue(source), f.FieldType, map, depth, byReference, out object value)) f.SetValue(target, value);
                }
            }
        }

        private static bool TryConvert(object value, Type declared, Dictionary<Object, Object> map, int depth, bool byReference, out object result)
        {
            result = null;
            if (typeof(Delegate).IsAssignableFrom(declared)) return false;
            // A null field stays null in the copy; Unity turns a null list, array or
            // [Serializable] class field without SerializeReference into an empty or default one.
            if (value == null) return true;
            if (value is Object o)
            {
                result = map.TryGetValue(o, out Object mapped) ? mapped : o;
                return true;
            }
            Type type = value.GetType();
            // Any struct is copied whole, [Serializable] or not, so an object reference inside one
            // still points into the source hierarchy; Unity skips non-serializable structs and
            // remaps references inside serialized ones to the clone.
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType)
            {
                result = value;
                return true;
            }
            if (value is Array array)
            {
                Type element = type.GetElementType();
                var copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    if (!TryConvert(array.GetValue(i), element, map, depth + 1, byReference, out object item)) return false;
                    copy.SetValue(item, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    if (!TryConvert(item, element, map, depth + 1, byReference, out object converted)) return false;
                    copy.Add(converted);
                }
                result = copy;
                return true;
            }
            if ((byReference || IsSerializableClass(type)) && !type.IsAbstract && !(value is IEnumerable))
            {
                if (depth > 10) return false;
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }

        // ---- coroutines ----
        private sealed class CoroutineState
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public float resumeAt;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var state = new CoroutineState { owner = owner, routine = routine };
            // A routine whose first yield is null or a zero wait gets resumeAt equal to the
            // current time, so if it starts in Start or Update, RunCoroutines steps it again in
            // that same frame; Unity resumes it no earlier than the next frame.
            if (StepCoroutine(state)) coroutines.Add(state);
            return new Coroutine();
        }

        private static bool StepCoroutine(CoroutineState state)
        {
            try
            {
                if (!state.routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                ReportException(e);
                return false;
            }
            // Only WaitForSeconds delays; any other yield, including a nested Coroutine or an
            // AsyncOperation, counts as one frame, whereas Unity waits for the yielded routine or
            // operation to finish.
            state.resumeAt = state.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : Time.time;
            return true;
        }

        private static void RunCoroutines()
        {
            foreach (CoroutineState state in coroutines.ToArray())
            {
                if (!state.owner || !state.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(state);
                    continue;
                }
                if (Time.time < state.resumeAt) continue;
                if (!StepCoroutine(state)) coroutines.Remove(state);
            }
        }

        // ---- frame loop ----
        internal static void Frame(float realDelta)
        {
            inFrame = true;
            Time.BeginFrame(realDelta);
            SceneManagement.SceneManager.ProcessAdditiveLoads();
            InputSystem.InputRuntime.BeginFrame();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            int steps = 0;
            // At most 20 fixed steps run per frame, and the rest stays in the accumulator for
            // later frames: with fixedDeltaTime 0.02 and a 0.5 s frame, about 25 steps are due, 20
            // run, and roughly 0.1 s carries over. Unity bounds catch-up through
            // Time.maximumDeltaTime instead.
            while (fixedAccumulator >= Time.fixedDeltaTime && steps++ < 20)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                RunPhase("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Time.inFixedStep = false;
                RunStarts();
            }
            RunStarts();
            RunPhase("Update");
            RunCoroutines();
            RunPhase("LateUpdate");
            InputSystem.InputRuntime.EndFrame();
            ProcessDestroyQueue();
            if (SceneManagement.SceneManager.ProcessSingleLoad()) ProcessDestroyQueue();
            inFrame = false;
        }

        internal static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear();
            pending.Clear();
            pendingStart.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            errors.Clear();
            deferDepth = 0;
            assetDepth = 0;
            fixedAccumulator = 0f;
            quitRequested = false;
            targetScene = "";
            Time.Reset();
        }
    }
}
