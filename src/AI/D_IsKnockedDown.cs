/*
 * Gates its single child on the agent's IsKnockdownReady property. When the child is about to
 * start and the agent is not ready, the node fails without starting it. Once started, the child
 * runs until Complete or Failed regardless of later readiness changes, and it is ended on either
 * result.
 */
using UnityEngine;


namespace AI
{
    public class D_IsKnockedDown : DecoratorNode
    {
        public D_IsKnockedDown(TreeNode _parent, BehaviorTree _tree)
            : base(_parent, _tree)
        {
            this.nodeType = NodeType.Decorator;
            this.nodeClass = BTNodeClasses.D_IsKnockedDown;
        }
        public override string Name => "Is Knocked Down";

        public override TreeNode Clone()
        {
            D_IsKnockedDown node = new D_IsKnockedDown(Parent, tree);
            for (int i = 0; i < children.Count; ++i)
            {
                node.AddNode(children[i].Clone());
            }
            return node;
        }

        public override NodeState Update(float dt)
        {
            if (children.Count == 0)
                return NodeState.Complete;
            if (children[0].FirstTimeEntry)
            {
                // The agent must be an Enemy; any other agent type makes this cast throw
                // InvalidCastException.
                if (!((Enemy)tree.MyAgent).IsKnockdownReady)
                {
                    return NodeState.Failed;
                }

                children[0].Start();
            }
            NodeState result = children[0].Update(dt);
            if (result != NodeState.Working)
                children[0].End();
            return result;
        }
    }
}
