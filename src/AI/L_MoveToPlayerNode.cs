/*
 * A leaf that moves the enemy toward the player until Enemy.MoveTowardsPlayer reports true. It has
 * a stuck guard: ticks on which the agent's position equals the last recorded position count down
 * a one-second timer, and the node completes when the timer runs out.
 */
using UnityEngine;

namespace AI
{
    public class L_MoveToPlayerNode : LeafNode
    {
        GameObject player;

        /// <summary>
        /// Start resets this to one second, and it only decreases while the agent stands still.
        /// Movement does not refill it, so stalls within one run add up; for example, three stalls
        /// of 0.4 seconds complete the node during the third.
        /// </summary>
        float timer;
        /// <summary>
        /// Start does not reset this, so the first comparison of a run uses the position left from
        /// the previous run, or the zero vector on the first run.
        /// </summary>
        Vector3 lastPosition;
        public L_MoveToPlayerNode(TreeNode _parent, BehaviorTree _tree)
            : base(_parent, _tree)
        {
            this.nodeType = NodeType.Leaf;
            this.nodeClass = BTNodeClasses.L_MoveToPlayer;
        }

        public override string Name => "Move To Player Node";

        public override void Start()
        {
            base.Start();
            timer = 1.0f;
        }

        public override NodeState Update(float dt)
        {
            bool result = tree.MyAgent.GetComponent<Enemy>().MoveTowardsPlayer();

            if (lastPosition == tree.MyAgent.transform.position)
            {
                timer -= dt;
                if (timer <= 0.0f)
                    result = true;
            }
            else
                lastPosition = tree.MyAgent.transform.position;

            if (result == true)
            {
                return NodeState.Complete;
            }

            return NodeState.Working;
        }

        public override TreeNode Clone()
        {
            L_MoveToPlayerNode node = new L_MoveToPlayerNode(Parent, tree);
            for (int i = 0; i < children.Count; ++i)
            {
                node.AddNode(children[i].Clone());
            }
            return node;
        }
    }
}
