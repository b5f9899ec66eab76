/*
 * A base class for service nodes, which hold exactly one child and run it while a subclass check
 * may interrupt it. Each Update first starts the child on its first entry and then calls
 * PingNotify. A true result cancels and restarts the child before it is updated on that same tick,
 * so the child runs from a fresh start. When the child reports Complete or Failed it is ended, and
 * that result becomes the service's own state.
 */
using System;
using UnityEngine;

namespace AI
{
    public abstract class ServiceNode : TreeNode
    {
        /// <summary>
        /// Subclasses return true on the ticks when the running child should be restarted; dt is
        /// passed in for their timers.
        /// </summary>
        protected abstract bool PingNotify(float dt);
        public ServiceNode(TreeNode _parent, BehaviorTree _tree)
            : base(_parent, _tree)
        {
            this.nodeType = NodeType.Service;
        }

        public override void AddNode(TreeNode node)
        {
            // A second child is rejected outright, even when it is the node already held.
            if (children.Count > 0)
                throw new Exception("Service nodes can only have one child");

            if (!children.Contains(node))
            {
                children.Add(node);
                SetParentOfChild(node);
            }
        }

        /// <summary>
        /// Unlike AddNode, this replaces any existing child instead of throwing.
        /// </summary>
        public override void SafeAddNode(TreeNode child)
        {
            if (children.Count > 0)
                RemoveNode(0);

            if (!children.Contains(child))
            {
                children.Add(child);
                SetParentOfChild(child);
            }
        }

        public override NodeState Update(float dt)
        {
            if (children.Count == 0)
                return NodeState.Complete;

            // Toggle run mode for child
            if (children[0].FirstTimeEntry)
                children[0].Start();

            // Check to see if we should cancel current running task
            if (PingNotify(dt))
            {
                children[0].Cancel();
                children[0].Start();
            }

            NodeState result = children[0].Update(dt);

            if (result == NodeState.Complete || result == NodeState.Failed)
                children[0].End();
            return result;
        }

        public override BT_ProxyData ToProxy()
        {
            BT_ProxyData data = new BT_ProxyData();
            data.nodeClass = nodeClass;
            data.nodeIndex = nodeIndex;
            data.position = base.EditorWindowPosition;
            if (data.Children == null)
                data.CreateChildren();

            foreach (TreeNode child in children)
            {
                data.Children.Add(child);
            }
            return data;
        }
    }
}
