// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour and ScriptableObject (UnityEngine.CoreModule).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        // Lifecycle state kept by the engine loop.
        [NonSerialized] internal bool awoken, enabledCalled, started;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner?.transform; }
        }

        public override string name
        {
            get { return owner != null ? owner.name : base.name; }
            set { if (owner != null) owner.name = value; else base.name = value; }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return owner.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = owner.GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }

        // True when the engine should treat this component as live and enabled.
        internal virtual bool IsEnabledSelf
        {
            get { return true; }
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.RefreshEnabled(this);
            }
        }

        internal override bool IsEnabledSelf
        {
            get { return m_Enabled; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Steps the routine at once with no check that the object is active, and hands back a new
        /// empty Coroutine; Unity refuses to start one on an inactive object and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }
    }

    public class ScriptableObject : Object
    {
    }
}
