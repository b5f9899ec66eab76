/*
 * A leaf that wraps up an attack. Its first tick calls Enemy.AttackEnd once and completes
 * immediately, so the node never reports Working and each run makes exactly one AttackEnd call.
 * The agent must carry an Enemy component for the call to succeed.
 */
using UnityEngine;

namespace AI
{
    public class L_AttackNodeEnd : LeafNode
    {
        public L_AttackNodeEnd(TreeNode _parent, BehaviorTree _tree)
            : base(_parent, _tree)
        {
            this.nodeType = NodeType.Leaf;
            this.nodeClass = BTNodeClasses.L_AttackEnd;
        }
        public override string Name => "Attack End Node";

        public override void Start()
        {
            base.Start();
        }

        public override NodeState Update(float dt)
        {
            tree.MyAgent.GetComponent<Enemy>().AttackEnd();
            return NodeState.Complete;
        }
        public override TreeNode Clone()
        {
            L_AttackNodeEnd node = new L_AttackNodeEnd(Parent, tree);
            for (int i = 0; i < children.Count; ++i)
            {
                node.AddNode(children[i].Clone());
            }
            return node;
        }
    }
}
