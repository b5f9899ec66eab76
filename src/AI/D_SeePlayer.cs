/*
 * Runs its single child only while the blackboard flag "seePlayer" is true. Unlike the gates that
 * test only before the child starts, this node reads the flag on every tick. The node therefore
 * reports Failed on the first tick the flag is false, even while the child is mid-run. The key
 * must already exist, because GetBool throws when "seePlayer" has never been written.
 */
using UnityEngine;

namespace AI
{
    public class D_SeePlayer : DecoratorNode
    {
        public D_SeePlayer(TreeNode _parent, BehaviorTree _tree)
            : base(_parent, _tree)
        {
            this.nodeType = NodeType.Decorator;
            this.nodeClass = BTNodeClasses.D_SeePlayer;
        }
        public override string Name => "See Player Node";

        public override NodeState Update(float dt)
        {
            if (tree.bb.GetBool("seePlayer"))
            {

                // you can't run anything if we don't have anything!
                if (children.Count == 0)
                    return NodeState.Complete;

                if (children[0].FirstTimeEntry)
                    children[0].Start();

                // run the child;
                NodeState result = children[0].Update(dt);

                // Complete and Failed both end the child, while Working leaves it running for the
                // next tick.
                if (result != NodeState.Working)
                {
                    children[0].End();
                }

                // return the state of the child node
                return result;
            }
            else
            {
                return NodeState.Failed;
            }

        }

        public override TreeNode Clone()
        {
            D_SeePlayer node = new D_SeePlayer(Parent, tree);
            for (int i = 0; i < children.Count; ++i)
            {
                node.AddNode(children[i].Clone());
            }
            return node;
        }

    }
}
