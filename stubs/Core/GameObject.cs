// Stand-in for UnityEngine.GameObject (UnityEngine.CoreModule): components, activity, layer and tag.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform transformRef;
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal bool persistent;
        [NonSerialized] internal string sceneName;
        [NonSerialized] private bool activeSelfValue = true;
        [NonSerialized] private int layerValue;
        [NonSerialized] private string tagValue = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Engine.Register(this);
            transformRef = new Transform();
            AttachComponent(transformRef);
        }

        public Transform transform
        {
            get { return transformRef; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer
        {
            get { return layerValue; }
            // Any integer is stored, while Unity accepts only layers 0 to 31.
            set { layerValue = value; }
        }

        public string tag
        {
            get { return tagValue; }
            // Any string is accepted here, unlike Unity, which throws when the tag is not defined
            // in the project.
            set { tagValue = value ?? "Untagged"; }
        }

        public bool CompareTag(string tag)
        {
            return tagValue == tag;
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfValue || destroyed) return false;
                Transform p = transformRef?.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (wasActive != activeInHierarchy) Engine.HierarchyActivityChanged(this, !wasActive);
        }

        // Used when cloning: sets the flag without lifecycle (the clone is activated afterwards).
        internal void SetActiveSilently(bool value)
        {
            activeSelfValue = value;
        }

        internal void MarkPersistent()
        {
            foreach (GameObject go in SelfAndDescendants()) go.persistent = true;
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in transformRef.children.ToArray())
            {
                foreach (GameObject go in child.gameObject.SelfAndDescendants()) yield return go;
            }
        }

        internal void AttachComponent(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transformRef;
            if (typeof(Transform).IsAssignableFrom(type))
            {
                // A RectTransform replaces the plain Transform, keeping its place in the hierarchy.
                Transform replacement = (Transform)Engine.CreateComponent(type);
                transformRef.ReplaceWith(replacement);
                components[components.IndexOf(transformRef)] = replacement;
                replacement.owner = this;
                transformRef.destroyed = true;
                transformRef = replacement;
                return replacement;
            }
            Component c = Engine.CreateComponent(type);
            AttachComponent(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed) return t;
            }
            return default;
        }

        internal IEnumerable<T> ComponentsInChildren<T>(bool includeInactive)
        {
            foreach (GameObject go in SelfAndDescendants())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is T t && !c.destroyed) yield return t;
                }
            }
        }

        public T GetComponentInChildren<T>()
        {
            // Unity skips inactive children, but looks at the object itself whatever its state.
            T own = GetComponent<T>();
            if (own != null) return own;
            return ComponentsInChildren<T>(false).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return ComponentsInChildren<T>(false).ToArray();
        }

        /// <summary>
        /// The walk also checks inactive objects, unlike Unity, whose GetComponentInParent without
        /// includeInactive skips them.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transformRef; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>
        /// Only plain names are compared, unlike Unity, which treats a name containing '/' as a
        /// path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.activeInHierarchy && go.name == name) return go;
            }
            return null;
        }
    }
}
