/*
 * Wraps its child in a targeting request to MasterAI. Until the child starts, the node asks
 * MasterAI.TargetPlayer each tick, waits while the answer is Waiting and starts the child once the
 * answer is Finished. Start sets "IsEngaged" and hooks MasterAI's placement revocation to the
 * enemy's death event. End releases targeting, unhooks that handler and clears "IsEngaged". Start
 * and End must stay paired, or the handler is added more than once.
 */
using UnityEngine;

namespace AI
{
    public class D_IsTargetOpen : DecoratorNode
    {
        public override string Name => "IsTargetOpen";
        public D_IsTargetOpen(TreeNode parent, BehaviorTree _tree)
            : base(parent, _tree)
        {
            this.nodeClass = BTNodeClasses.D_IsTargetOpen;
            this.nodeType = NodeType.Decorator;
        }

        public override void Start()
        {
            base.Start();
            ((Enemy)tree.MyAgent).onDeathAction += MasterAI.RevokeDelegationPlacement;
            tree.bb.UpdateValue("IsEngaged", true);
        }

        public override NodeState Update(float dt)
        {
            if (children.Count == 0)
                return NodeState.Complete;

            if (children[0].FirstTimeEntry)
            {
                switch (MasterAI.TargetPlayer(tree.MyAgent))
                {
                    case MasterAI.TargetingState.Waiting:
                        // Returning Working keeps the parent ticking this node, so the request
                        // repeats next tick without the child starting.
                        return NodeState.Working;
                    case MasterAI.TargetingState.Finished:
                        children[0].Start();
                        break;
                    // Any answer other than Waiting or Finished fails the node.
                    default:
                        return NodeState.Failed;
                }
            }
            NodeState result = children[0].Update(dt);

            // end the child once it is no longer working
            if (result != NodeState.Working)
                children[0].End();

            return result;
        }

        public override void End()
        {
            base.End();
            MasterAI.StopTargeting(tree.MyAgent);
            ((Enemy)tree.MyAgent).onDeathAction -= MasterAI.RevokeDelegationPlacement;
            // S_ResetOnPlayerProximity reads this flag and holds off its restarts while it is
            // true.
            tree.bb.UpdateValue("IsEngaged", false);
        }

        public override TreeNode Clone()
        {
            D_IsTargetOpen node = new D_IsTargetOpen(Parent, tree);
            for (int i = 0; i < children.Count; ++i)
            {
                node.AddNode(children[i].Clone());
            }
            return node;
        }
    }
}
