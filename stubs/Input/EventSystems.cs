// Stand-in for UnityEngine.EventSystems (com.unity.ugui): UIBehaviour, EventSystem selection, event data and handler interfaces.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        // Enabled event systems in the order they were enabled; the first is current.
        static readonly List<EventSystem> systems = new List<EventSystem>();

        GameObject selected;
        bool selecting;

        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
            set
            {
                if (value == null || !systems.Contains(value)) return;
                systems.Remove(value);
                systems.Insert(0, value);
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        // Deselects the old object and selects the new one, telling their handlers.
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selecting)
            {
                Debug.LogError("SetSelectedGameObject called while a selection is in progress: " + selected);
                return;
            }
            if (selected == this.selected) return;
            selecting = true;
            try
            {
                BaseEventData data = new BaseEventData(this);
                GameObject previous = this.selected;
                Send<IDeselectHandler>(previous, h => h.OnDeselect(data));
                this.selected = selected;
                Send<ISelectHandler>(selected, h => h.OnSelect(data));
            }
            finally
            {
                selecting = false;
            }
        }

        // Calls the handler on each component of the object that implements it (Behaviours only when active and enabled).
        internal static void Send<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            if (target == null) return;
            foreach (Component c in target.components.ToArray())
            {
                if (!(c is T handler) || c == null) continue;
                if (c is Behaviour b && !(b.enabled && target.activeInHierarchy)) continue;
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Engine.ReportException(e);
                }
            }
        }

        void OnEnable()
        {
            if (!systems.Contains(this)) systems.Add(this);
        }

        void OnDisable()
        {
            systems.Remove(this);
        }

        internal static void ResetAll()
        {
            systems.Clear();
        }
    }

    public class BaseEventData
    {
        internal readonly EventSystem eventSystem;

        /// <summary>
        /// Internal here, so event data can only be built inside this assembly, unlike Unity, where
        /// the BaseEventData and PointerEventData constructors are public.
        /// </summary>
        internal BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        internal PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
