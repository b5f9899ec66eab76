/*
 * A service that restarts its single child when the Enemy agent's health is at or below zero.
 * While health stays there, ServiceNode cancels and restarts the child on every tick. Clone copies
 * only the first child and throws if there is none.
 */
using UnityEngine;

namespace AI
{
    public class OnDieNode : ServiceNode
    {
        public override string Name => "On Die";

        public OnDieNode(TreeNode _parent, BehaviorTree _tree)
            : base(_parent, _tree)
        {
            nodeClass = BTNodeClasses.S_OnDie;
        }

        protected override bool PingNotify(float dt)
        {
            if (tree.MyAgent == null)
                return false;
            return ((Enemy)tree.MyAgent).health <= 0.0f;
        }

        public override TreeNode Clone()
        {
            OnDieNode node = new OnDieNode(parent, tree);
            node.AddNode(children[0].Clone());
            return node;
        }
    }
}
