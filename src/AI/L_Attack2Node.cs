/*
 * A leaf that drives the enemy's second attack by calling Enemy.Attack2 each tick. It stays
 * Working while the call returns true and completes on the first false, which is the reverse of
 * the aim leaf, where true means done. With no Cancel override, an interrupted attack gets only
 * the base Cancel.
 */
using UnityEngine;

namespace AI
{
    public class L_Attack2Node : LeafNode
    {
        public L_Attack2Node(TreeNode _parent, BehaviorTree _tree)
            : base(_parent, _tree)
        {
            this.nodeType = NodeType.Leaf;
            this.nodeClass = BTNodeClasses.L_Attack2;
        }
        public override string Name => "Attack Node 2";

        public override void Start()
        {
            base.Start();
        }

        public override NodeState Update(float dt)
        {
            if (!tree.MyAgent.GetComponent<Enemy>().Attack2())
            {
                return NodeState.Complete;
            }
            return NodeState.Working;
        }
        public override TreeNode Clone()
        {
            L_Attack2Node node = new L_Attack2Node(Parent, tree);
            for (int i = 0; i < children.Count; ++i)
            {
                node.AddNode(children[i].Clone());
            }
            return node;
        }
    }
}
