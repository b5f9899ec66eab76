/*
 * Leaf that drives an Enemy agent to the blackboard's "MoveTarget". While the agent is in its
 * entry stage and has a GroundDetector with a nonzero swimHeight, Update rewrites the target's
 * height to that swimHeight before moving. It calls MoveTowards each frame with fixed speed
 * arguments and the entry flag, and completes once that reports arrival.
 */
using UnityEngine;

namespace AI
{
    public class L_MoveToTarget : LeafNode
    {
        private GameObject player;

        public L_MoveToTarget(TreeNode _parent, BehaviorTree _tree) : base(_parent, _tree)
        {
            this.nodeType = NodeType.Leaf;
            this.nodeClass = BTNodeClasses.L_MoveToTarget;
        }

        public override string Name { get { return "Move To Target Node"; } }

        public override void Start()
        {
            base.Start();
        }

        public override NodeState Update(float dt)
        {
            //Check if enemy is in enter stage
            if (tree.bb.Contains("InEntry") && tree.bb.GetBool("InEntry")
                && tree.MyAgent.TryGetComponent<GroundDetector>(out GroundDetector detector) && detector.swimHeight != 0)
            {
                Vector3 target = tree.bb.GetValue("MoveTarget").vecVal;

                // For example a target of (4, 0, 9) with swimHeight 3 becomes (4, 3, 9); storing
                // it back means End also uses the raised point.
                target.y = detector.swimHeight;

                tree.bb.UpdateValue("MoveTarget", target);
            }

            bool reachTarget = tree.MyAgent.GetComponent<Enemy>().MoveTowards(
                tree.bb.GetValue("MoveTarget").vecVal,
                0.8f,
                7f,
                tree.bb.Contains("InEntry") && tree.bb.GetBool("InEntry"),
                0.5f);

            if (reachTarget)
            {
                return NodeState.Complete;
            }

            return NodeState.Working;
        }

        public override void End()
        {
            base.End();

            // Places the agent exactly on the target however close MoveTowards left it.
            tree.MyAgent.transform.position = tree.bb.GetValue("MoveTarget").vecVal;
        }

        public override TreeNode Clone()
        {
            L_MoveToTarget clone = new L_MoveToTarget(Parent, this.tree);

            for (int i = 0; i < this.children.Count; i++)
            {
                clone.AddNode(children[i].Clone());
            }

            return clone;
        }
    }
}
