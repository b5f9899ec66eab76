/*
 * Leaf that casts the agent to Enemy at Start, and on each Update reads its IsKnockdownReady
 * property, discards the value and returns Working, so the node never completes by itself. Clone
 * copies parent, tree and cloned children.
 */
using UnityEngine;

namespace AI
{
    public class L_WakeUp : LeafNode
    {
        private Enemy enemy;

        public override string Name { get { return "Wake Up"; } }

        public L_WakeUp(TreeNode _parent, BehaviorTree _tree) : base(_parent, _tree)
        {
            this.nodeClass = BTNodeClasses.L_WakeUp;
            this.nodeType = NodeType.Leaf;
        }

        public override void Start()
        {
            base.Start();

            // If MyAgent is not an Enemy, enemy is null and Update throws.
            enemy = tree.MyAgent as Enemy;
        }

        public override NodeState Update(float dt)
        {
            _ = enemy.IsKnockdownReady;

            return NodeState.Working;
        }

        public override TreeNode Clone()
        {
            L_WakeUp clone = new L_WakeUp(Parent, this.tree);

            for (int i = 0; i < this.children.Count; i++)
            {
                clone.AddNode(children[i].Clone());
            }

            return clone;
        }
    }
}
