/*
 * A leaf for the enemy's fourth attack that calls Enemy.Attack4 each tick. The node reports
 * Working while the call returns true and Complete as soon as it returns false. The agent must
 * carry an Enemy component, because the lookup result is used without a null check.
 */
namespace AI
{
    public class L_Attack4Node : LeafNode
    {
        public L_Attack4Node(TreeNode _parent, BehaviorTree _tree)
            : base(_parent, _tree)
        {
            this.nodeType = NodeType.Leaf;
            this.nodeClass = BTNodeClasses.L_Attack4;
        }
        public override string Name => "Attack Node 4";

        public override void Start()
        {
            base.Start();
        }

        public override NodeState Update(float dt)
        {
            if (!tree.MyAgent.GetComponent<Enemy>().Attack4())
            {
                return NodeState.Complete;
            }
            return NodeState.Working;
        }
        public override TreeNode Clone()
        {
            L_Attack4Node node = new L_Attack4Node(Parent, tree);
            for (int i = 0; i < children.Count; ++i)
            {
                node.AddNode(children[i].Clone());
            }
            return node;
        }
    }
}
