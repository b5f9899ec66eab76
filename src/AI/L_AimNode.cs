/*
 * A leaf that keeps the enemy aiming. Each tick it calls Enemy.Aim, reporting Working until the
 * call returns true and Complete after that. Cancel also tells the enemy to stop aiming, so an
 * interrupt such as a service restart does not leave the aim running.
 */
using UnityEngine;

namespace AI
{
    public class L_AimNode : LeafNode
    {
        public L_AimNode(TreeNode _parent, BehaviorTree _tree)
            : base(_parent, _tree)
        {
            this.nodeType = NodeType.Leaf;
            this.nodeClass = BTNodeClasses.L_Aim;
        }
        public override string Name => "Aim Node";

        public override void Start()
        {
            base.Start();
        }

        public override NodeState Update(float dt)
        {
            // The Enemy component is looked up on every tick; without one, GetComponent returns
            // null and this call throws.
            if (tree.MyAgent.GetComponent<Enemy>().Aim())
            {
                return NodeState.Complete;
            }
            return NodeState.Working;
        }

        public override void Cancel()
        {
            base.Cancel();

            tree.MyAgent.GetComponent<Enemy>().AimCancel();
        }

        public override TreeNode Clone()
        {
            L_AimNode node = new L_AimNode(Parent, tree);
            for (int i = 0; i < children.Count; ++i)
            {
                node.AddNode(children[i].Clone());
            }
            return node;
        }
    }
}
