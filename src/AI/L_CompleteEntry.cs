/*
 * Behavior-tree leaf that finishes an agent's entry stage. Each Update asks an Enemy agent to
 * complete its entry and stays Working until that returns true; an agent that isn't an Enemy
 * counts as done on the first Update.
 */
using UnityEngine;

namespace AI
{
    public class L_CompleteEntry : LeafNode
    {
        private GameObject player;

        public L_CompleteEntry(TreeNode _parent, BehaviorTree _tree) : base(_parent, _tree)
        {
            this.nodeType = NodeType.Leaf;
            this.nodeClass = BTNodeClasses.L_CompleteEntry;
        }

        public override string Name { get { return "Complete Entry"; } }

        public override void Start()
        {
            base.Start();
        }

        public override NodeState Update(float dt)
        {
            bool completed = true;

            if ((tree.MyAgent as Enemy) != null)
            {
                completed = (tree.MyAgent as Enemy).CompleteEntry();
            }

            if (!completed)
            {
                return NodeState.Working;
            }

            // Clearing InEntry also stops L_MoveToTarget from forcing the swim height and from
            // passing the entry flag to MoveTowards.
            tree.bb.UpdateValue("InEntry", false);

            return NodeState.Complete;
        }

        public override TreeNode Clone()
        {
            L_CompleteEntry clone = new L_CompleteEntry(Parent, this.tree);

            for (int i = 0; i < this.children.Count; i++)
            {
                clone.AddNode(children[i].Clone());
            }

            return clone;
        }
    }
}
