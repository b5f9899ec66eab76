/*
 * A leaf for the enemy's primary attack that calls Enemy.Attack on every tick. True means the
 * attack is still running and keeps the node Working; the first false completes the node. There is
 * no Cancel override, so an interrupted attack receives only the base Cancel behaviour.
 */
using UnityEngine;

namespace AI
{
    public class L_AttackNode : LeafNode
    {
        public L_AttackNode(TreeNode _parent, BehaviorTree _tree)
            : base(_parent, _tree)
        {
            this.nodeType = NodeType.Leaf;
            this.nodeClass = BTNodeClasses.L_Attack;
        }
        public override string Name => "Attack Node";

        public override void Start()
        {
            base.Start();
        }

        public override NodeState Update(float dt)
        {
            if (!tree.MyAgent.GetComponent<Enemy>().Attack())
            {
                return NodeState.Complete;
            }
            return NodeState.Working;
        }
        public override TreeNode Clone()
        {
            L_AttackNode node = new L_AttackNode(Parent, tree);
            for (int i = 0; i < children.Count; ++i)
            {
                node.AddNode(children[i].Clone());
            }
            return node;
        }
    }
}
