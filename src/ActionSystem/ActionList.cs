using System.Collections.Generic;

namespace ActionSystem
{
    /// <summary>
    /// Runs actions in the order added. Each group is a lane: an unfinished blocking action holds
    /// back every later action of its group, delay included, and a blocking AllGroup action holds
    /// back every later action. Other lanes run alongside.
    /// </summary>
    public class ActionList
    {
        readonly List<Action> actions = new List<Action>();

        /// <summary>
        /// Multiplies dt for delays, progress and Execute. Unscaled time ignores it.
        /// </summary>
        public float TimeScalar { get; set; } = 1f;

        public bool IsEmpty => actions.Count == 0;

        public void Add(Action action)
        {
            actions.Add(action);
        }

        public void Insert(int index, Action action)
        {
            actions.Insert(index, action);
        }

        /// <summary>
        /// Merges into a queued action of the same type; otherwise runs it without waiting on any
        /// lane.
        /// </summary>
        public void AddAdditive(Action action)
        {
            Action same = actions.Find(a => a.GetType() == action.GetType());
            if (same != null)
            {
                same.Merge(action);
                return;
            }
            action.Additive = true;
            actions.Add(action);
        }

        public bool IsEmptyOfType(ActionGroup group)
        {
            return !actions.Exists(a => a.Group == group);
        }

        public bool ContainsType(System.Type type)
        {
            return actions.Exists(a => a.GetType() == type);
        }

        /// <summary>
        /// Actions may add, clear or finish others while they run, so a copy is walked and anything
        /// removed meanwhile is skipped. Actions added during the walk start next tick.
        /// </summary>
        public void Update(float dt)
        {
            if (actions.Count == 0)
            {
                return;
            }
            uint blocked = 0;
            foreach (Action action in actions.ToArray())
            {
                if (action.Removed)
                {
                    continue;
                }
                uint lane = action.Group == ActionGroup.AllGroup ? ~0u : 1u << (int) action.Group;
                bool held = (blocked & lane) != 0 && !action.Additive;
                bool finished = !held && action.Tick(dt, TimeScalar);
                // Only an unfinished blocker holds its lane, so the next action may start on the
                // tick this one ends.
                if (action.IsBlocking && !action.Removed && !finished)
                {
                    blocked |= lane;
                }
                if (finished)
                {
                    // Out of the list before End, so End may add to or clear the list freely.
                    actions.Remove(action);
                    action.Removed = true;
                    action.End();
                }
            }
        }

        /// <summary>
        /// Clearing cancels: Cancel runs on every removed action, End never does.
        /// </summary>
        public void Clear()
        {
            Cancel(new List<Action>(actions));
        }

        public void ClearGroup(ActionGroup group)
        {
            Cancel(actions.FindAll(a => a.Group == group));
        }

        void Cancel(List<Action> removed)
        {
            foreach (Action action in removed)
            {
                actions.Remove(action);
                action.Removed = true;
            }
            foreach (Action action in removed)
            {
                action.Cancel();
            }
        }
    }
}
