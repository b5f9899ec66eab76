/*
 * Runs its single child only when the blackboard flag "IsCutsceneTarget" exists and is true, and
 * fails otherwise. The flag is tested only while the child has not yet started. A child already
 * under way keeps running even if the flag is cleared, and it is ended once it reports Complete or
 * Failed.
 */
using UnityEngine;

namespace AI
{
    public class D_IsCutsceneTarget : DecoratorNode
    {
        public D_IsCutsceneTarget(TreeNode _parent, BehaviorTree _tree)
            : base(_parent, _tree)
        {
            this.nodeType = NodeType.Decorator;
            this.nodeClass = BTNodeClasses.D_IsCutsceneTarget;
        }
        public override string Name => "Is Cutscene Target";

        public override TreeNode Clone()
        {
            D_IsCutsceneTarget node = new D_IsCutsceneTarget(Parent, tree);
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
                // Checking Contains first makes an unset flag count as false instead of letting
                // GetBool throw.
                if (!(tree.bb.Contains("IsCutsceneTarget") && tree.bb.GetBool("IsCutsceneTarget")))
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
