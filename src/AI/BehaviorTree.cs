using System;
using UnityEngine;

namespace AI
{
    /// <summary>
    /// Tree of nodes tied to one agent; copies rebuild every node so runtime state is per instance.
    /// </summary>
    public class BehaviorTree
    {


        [SerializeField]
        public Blackboard myBlackboard;
        [SerializeField]
        private TreeNode Root;
        [SerializeField]
        public AIAgent agent;

        public BehaviorTree()
        {
            myBlackboard = new Blackboard();
        }
        /// <summary>
        /// Deep copy: each node is recreated from its class and its properties read from the source
        /// node.
        /// </summary>
        public BehaviorTree(AI.BehaviorTree other)
        {
            myBlackboard = new Blackboard();
            Root = BT_Utility.CreateNodeRaw(this, other.GetRoot().MyNodeClass);
            this.Root.ReadProperties(other.GetRoot());
            CopyChildren(Root, other.GetRoot());
        }
        /// <summary>
        /// Gives nodes depth-first pre-order indices starting at 0; TreeToProxy relies on these as
        /// list positions.
        /// </summary>
        public void Number()
        {
            int idx = 0;
            BehaviorTreeIterator iterator = new BehaviorTreeIterator(this);
            while (iterator.Get() != null)
            {
                iterator.Get().SetIndex(idx);
                iterator.Next();
                idx++;
            }
        }
        /// <summary>
        /// Child i of myNode must line up with child i of otherNode, so AddNode has to append in
        /// order.
        /// </summary>
        private void CopyChildren(TreeNode myNode, TreeNode otherNode)
        {

            for (int i = 0; i < otherNode.GetChildren().Count; i++)
            {
                myNode.AddNode(BT_Utility.CreateNodeRaw(this, otherNode.GetChildren()[i].MyNodeClass));
                myNode.GetChildren()[i].ReadProperties(otherNode.GetChildren()[i]);
                if (otherNode.GetChildren()[i].HasChildren())
                {
                    CopyChildren(myNode.GetChildren()[i], otherNode.GetChildren()[i]);
                }
            }

        }

        public TreeNode GetRoot()
        {
            return Root; ;
        }

        public void SetAgent(AIAgent targetAgent)
        {
            agent = targetAgent;
        }
        public void SetRoot(TreeNode node)
        {
            node.SetTree(this);
            Root = node;
        }

        public bool HasRoot()
        {
            return Root != null;
        }

        public void Update(float timeStep)
        {
            // A tree with no root does nothing instead of throwing.
            Root?.Evaluate(timeStep);
        }

        public override string ToString()
        {
            return base.ToString();
        }

        /// <summary>
        /// Depth-first pre-order walk using parent links; Get returns null when the walk is done.
        /// </summary>
        public struct BehaviorTreeIterator
        {
            public TreeNode LiveNode;

            public BehaviorTreeIterator(BehaviorTree bTree)
            {
                LiveNode = bTree.Root;
            }
            public TreeNode Get()
            {
                return LiveNode;
            }


            /// <summary>
            /// Goes to the first child, else the next sibling, else climbs to the nearest ancestor
            /// with a later sibling.
            /// </summary>
            public void Next()
            {
                if (LiveNode.HasChildren())
                {
                    LiveNode = LiveNode.GetChildren()[0];
                }
                else
                {
                    if (IsLastChild(LiveNode))
                    {
                        IterateParents();
                    }
                    else
                    {
                        NextSibling();
                    }
                }
            }

            /// <summary>
            /// Reaching the root without finding a later sibling ends the walk by setting LiveNode
            /// to null.
            /// </summary>
            private void IterateParents()
            {
                while (LiveNode.Parent != null)
                {
                    LiveNode = LiveNode.Parent;
                    if (!IsLastChild(LiveNode))
                    {
                        NextSibling();
                        break;
                    }

                }
                if (LiveNode.Parent == null)
                {
                    LiveNode = null;
                }
            }

            /// <summary>
            /// Uses reference equality, so the node must be in its parent's child list.
            /// </summary>
            private int GetMyIndex(TreeNode targetNode)
            {
                return targetNode.Parent.GetChildren().FindIndex((x) => (x == targetNode));
            }

            private bool IsLastChild(TreeNode node)
            {
                return node.Parent == null ? true : GetMyIndex(node) == node.Parent.GetChildren().Count - 1;
            }

            private void NextSibling()
            {
                LiveNode = LiveNode.Parent.GetChildren()[GetMyIndex(LiveNode) + 1];
            }
            public override string ToString()
            {
                string retVal = "";
                if (LiveNode == null)
                {
                    return "Invalid pointer";
                }
                if (LiveNode.Parent == null)
                {
                    retVal += "Root: ";
                }
                else
                {
                    int index = GetMyIndex(LiveNode);
                    retVal += string.Format("{0}[({1}/{2})]: ", LiveNode.MyNodeClass, index, LiveNode.Parent.GetChildren().Count);
                }
                retVal += LiveNode.ToString();
                retVal += "\n";
                return retVal;
            }
        }
    }
}
