/*
 * Flips the outcome of its single child: Complete becomes Failed and Failed becomes Complete.
 * Working passes through untouched, so a running child keeps running. The child is ended on either
 * final result before the flipped state is returned. With no child the node reports Complete
 * rather than an inverted value.
 */
using UnityEngine;

namespace AI
{
    public class InverterNode : DecoratorNode
    {
        public InverterNode(TreeNode _parent, BehaviorTree _tree)
            : base(_parent, _tree)
        {
            this.nodeType = NodeType.Decorator;
            this.nodeClass = BTNodeClasses.D_Inverter;
        }
        public override string Name => "Inverter Node";

        public override NodeState Update(float dt)
        {
            // you can't invert anything if we don't have anything!
            if (children.Count == 0)
                return NodeState.Complete;

            if (children[0].FirstTimeEntry)
                children[0].Start();

            // run the child;
            NodeState result = children[0].Update(dt);

            // invert the result
            if (result == NodeState.Complete)
            {
                // The child is ended according to its real result, before result is overwritten
                // with the inverted one.
                children[0].End();
                result = NodeState.Failed;
            }
            else if (result == NodeState.Failed)
            {
                children[0].End();
                result = NodeState.Complete;
            }

            // return the state of the inverter node
            return result;
        }

        public override TreeNode Clone()
        {
            InverterNode node = new InverterNode(Parent, tree);
            for (int i = 0; i < children.Count; ++i)
            {
                node.AddNode(children[i].Clone());
            }
            return node;
        }
    }
}
