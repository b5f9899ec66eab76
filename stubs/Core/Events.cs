// Stand-in for UnityEngine.Events (UnityEngine.CoreModule): UnityEvent and its listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Only listeners added at run time exist here, unlike Unity, whose events also call the
    /// persistent listeners set up in the Inspector.
    /// </summary>
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        public void RemoveAllListeners()
        {
            ClearListeners();
        }

        internal abstract void ClearListeners();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            (listeners ??= new List<UnityAction>()).Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            listeners?.Remove(call);
        }

        public void Invoke()
        {
            if (listeners == null) return;
            foreach (UnityAction call in listeners.ToArray()) call();
        }

        internal override void ClearListeners()
        {
            listeners?.Clear();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            (listeners ??= new List<UnityAction<T0>>()).Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            listeners?.Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            if (listeners == null) return;
            foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
        }

        internal override void ClearListeners()
        {
            listeners?.Clear();
        }
    }
}
