/*
 * A service whose ping fires while the Enemy agent's stunTimer is above zero, which makes
 * ServiceNode cancel and restart the child on each such tick. With no agent the ping never fires.
 * Clone copies only the first child and needs one to exist.
 */
using UnityEngine;

namespace AI
{
    public class OnStunNode : ServiceNode
    {
        public override string Name => "On Stun";

        public OnStunNode(TreeNode _parent, BehaviorTree _tree)
            : base(_parent, _tree)
        {
            nodeClass = BTNodeClasses.S_OnStun;
        }

        protected override bool PingNotify(float dt)
        {
            if (tree.MyAgent == null)
                return false;
            Enemy actor = (Enemy)tree.MyAgent;

            return actor.stunTimer > 0.0f;
        }

        public override TreeNode Clone()
        {
            OnStunNode node = new OnStunNode(parent, tree);
            node.AddNode(children[0].Clone());
            return node;
        }
    }
}
