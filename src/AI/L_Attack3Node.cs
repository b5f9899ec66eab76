/*
 * A leaf that drives the enemy's third attack by calling Enemy.Attack3 on every tick. A true
 * return means the attack is still in progress and keeps the node Working; the first false
 * completes it. An interrupt reaches only the base Cancel, since this class does not override it.
 */
using UnityEngine;

namespace AI
{
    public class L_Attack3Node : LeafNode
    {
        public L_Attack3Node(TreeNode _parent, BehaviorTree _tree)
            : base(_parent, _tree)
        {
            this.nodeType = NodeType.Leaf;
            this.nodeClass = BTNodeClasses.L_Attack3;
        }
        public override string Name => "Attack Node 3";

        public override void Start()
        {
            base.Start();
        }

        public override NodeState Update(float dt)
        {
            if (!tree.MyAgent.GetComponent<Enemy>().Attack3())
            {
                return NodeState.Complete;
            }
            return NodeState.Working;
        }
        public override TreeNode Clone()
        {
            L_Attack3Node node = new L_Attack3Node(Parent, tree);
            for (int i = 0; i < children.Count; ++i)
            {
                node.AddNode(children[i].Clone());
            }
            return node;
        }
    }
}
