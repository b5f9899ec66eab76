/*
 * A base class for nodes without children. AddNode always throws, and ToProxy records the node's
 * class, index, editor position and children for saving. The constructor presets nodeClass to
 * L_Wait. Subclasses overwrite that value after base construction, and those that do not, such as
 * WaitNode, keep it.
 */
using System;
using UnityEngine;

namespace AI
{
    public abstract class LeafNode : TreeNode
    {
        public LeafNode(TreeNode _parent, BehaviorTree _tree)
            : base(_parent, _tree)
        {
            this.nodeClass = BTNodeClasses.L_Wait;
        }
        public override void AddNode(TreeNode node)
        {
            throw new Exception("Leaf nodes cannot have any children");
        }

        public override BT_ProxyData ToProxy()
        {
            BT_ProxyData data = new BT_ProxyData();
            data.nodeClass = nodeClass;
            data.position = base.EditorWindowPosition;
            data.nodeIndex = nodeIndex;
            foreach (TreeNode child in children)
            {
                data.Children.Add(child);
            }
            return data;
        }
    }
}
