using System.Collections.Generic;
using UnityEngine;

namespace AI
{
    [System.Serializable]
    public abstract class TreeNode
    {
        /// <summary>
        /// The categories start at fixed hundreds so that each kind keeps its own range. Values
        /// between a base and its Final marker belong to that kind.
        /// </summary>
        public enum BTNodeClasses
        {
            None,
            LeafNode = 100,
            L_Wait,
            L_MoveToPlayer,
            L_Attack,
            L_AttackEnd,
            L_Aim,
            L_OrbitTargetFor,
            L_Attack2,
            L_WakeUp,
            L_MoveToTarget,
            L_CompleteEntry,
            L_Look,
            L_Attack3,
            L_Attack4,
            L_LookAt,
            LeafNodeFinal,

            ControlNode = 200,
            C_Selector,
            C_Sequence,
            C_Random,
            ControlNodeFinal,

            DecoratorNode = 300,
            D_Inverter,
            D_Stunned,
            D_SeePlayer,
            D_Repeater,
            D_IsTargetOpen,
            D_IsKnockedDown,
            D_IsCutsceneTarget,
            DecoratorNodeFinal,

            ServiceNode = 400,
            S_OnDie,
            S_OnStun,
            S_ResetOnPlayerProximity,
            ServiceNodeFinal,


            /// <summary>
            /// Count and the members after it fall outside every category range.
            /// </summary>
            Count,

            LeafNodeFirst,
            ControlNodeFirst,
            SelectorNodeFirst
        }

        /// <summary>
        /// Used internally for running the update loop
        /// </summary>
        public enum NodeState
        {
            Complete, //Node completed its decision. e.g. Sequence node completed all of its subnodes
            Working,  //Node is still working on a decision
            Failed    //child does not want to handle this
        }

        /// <summary>
        /// Type of node
        /// </summary>
        public enum NodeType
        {
            Leaf = 1,       //Node does not have any children
            Control = 2,    //Node controls children
            Decorator = 3,  //Node alters state or data of the children
            Service = 4     //Node does something regardless of child state
        }

        [SerializeField] protected List<TreeNode> children;
        protected TreeNode parent;
        protected BehaviorTree tree;
        protected NodeType nodeType;
        Vector2 editorPos;


        /// <summary>
        /// True until Start runs. Parents use it to decide whether to call Start before ticking a
        /// child.
        /// </summary>
        bool firstTimeEntry = true;

        public BTNodeClasses nodeClass;

        /// <summary>
        /// name of the node. Should be unique within each specific node class
        /// </summary>
        public abstract string Name { get; }


        public int nodeIndex = 0;

        /// <summary>
        /// Used for Behavior Tree Editor
        /// </summary>
        public Vector2 EditorWindowPosition
        {
            get
            {
                return editorPos;
            }
            set
            {
                editorPos = value;
            }
        }

        /// <summary>
        /// let's us know if this node has been entered once already since it was last reset
        /// </summary>
        public bool FirstTimeEntry
        {
            get
            {
                return firstTimeEntry;
            }
        }

        /// <summary>
        /// returns the type of node from the NodeType enum
        /// </summary>
        public NodeType MyType
        {
            get { return nodeType; }
        }

        /// <summary>
        /// Is this node a root node? (does it not have a parent)
        /// </summary>
        public bool IsRoot
        {
            get { return this.parent == null; }
        }

        /// <summary>
        /// gets a reference to the nodes parent node. Does not allow to change this reference publically to preserve the structure of the node tree
        /// </summary>
        public TreeNode Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// Abstract update function defines what happens when this node gets Ticked by the Behavior Tree's Update function
        /// </summary>
        /// <param name="dt">Delta Time</param>
        /// <returns></returns>
        abstract public NodeState Update(float dt);

        /// <summary>
        /// default constructor to ensure node has a reference to its parent node and a reference to the behavior tree it belongs to
        /// </summary>
        /// <param name="_parent"></param>
        /// <param name="_tree"></param>
        public TreeNode(TreeNode _parent, BehaviorTree _tree)
        {
            children = new List<TreeNode>();
            this.parent = _parent;
            this.tree = _tree;
        }

        /// <summary>
        /// Called when the node enters the update chain after the node has already been ended and reset
        /// </summary>
        public virtual void Start()
        {
            firstTimeEntry = false;
        }

        /// <summary>
        /// Default implementation resets the first time entry flag. Override when a more precise reset is needed
        /// </summary>
        public virtual void End()
        {
            firstTimeEntry = true;
        }

        /// <summary>
        /// Add a node as a child to this node;
        /// Override if a subclass only accepts a certain number of children
        /// </summary>
        /// <param name="child"></param>
        public virtual void SafeAddNode(TreeNode child)
        {
            AddNode(child);
        }

        /// <summary>
        /// Remove a specified node from the list of children
        /// </summary>
        /// <param name="node"></param>
        public virtual void RemoveNode(TreeNode node)
        {
            // The child's parent is cleared before removal, so it becomes a root.
            node.parent = null;
            children.Remove(node);
        }

        /// <summary>
        /// Remove the node at specified index from the list of children
        /// </summary>
        /// <param name="index"></param>
        public virtual void RemoveNode(int index)
        {
            children[index].parent = null;
            children.RemoveAt(index);
        }

        /// <summary>
        /// Cancels the node by setting its first time entry flag to true
        /// Overridden by children to null any values associated with partial completion of this node
        /// </summary>
        public virtual void CleanUp()
        {
            firstTimeEntry = true;
        }

        /// <summary>
        /// Used for forcefully stopping (called by the leaf node canceleable)
        /// </summary>
        public virtual void Cancel()
        {
            // Cancels the whole subtree, parent first and then the children.
            CleanUp();
            foreach (var child in children)
                child.Cancel();
        }

        /// <summary>
        /// prints the hierarchy of nodes starting with this node
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (parent != null)
                return parent.ToString() + "->" + this.Name;
            else
                return this.Name;
        }

        /// <summary>
        /// Returns a string of all the nodes from this node to each of its decendents
        /// </summary>
        /// <returns></returns>
        public string FindDeepestString()
        {
            // Leaves return their full path. Each inner node joins its leaves' paths with
            // newlines.
            string output = "";
            if (children.Count > 0)
            {
                foreach (var child in children)
                {
                    output += child.FindDeepestString() + "\n"; //each child will concatenate its children. Will stop when no children has been found
                }
            }
            else
            {
                return this.ToString();
            }
            return output;
        }


        /// <summary>
        /// Set the behavior tree for this node
        /// </summary>
        /// <param name="tree"></param>
        public void SetTree(BehaviorTree tree)
        {
            this.tree = tree;
            foreach (var child in children)
            {
                child.SetTree(tree);
            }

        }

        /// <summary>
        /// Make this node the parent of a child, detaching it from its previous parent
        /// </summary>
        /// <param name="child"></param>
        protected void SetParentOfChild(TreeNode child)
        {
            // Keeps each node in exactly one children list when a node is moved under a new
            // parent.
            if (child.parent != null && child.parent != this && child.parent.children.Contains(child))
                child.parent.children.Remove(child);

            child.parent = this;
        }

        /// <summary>
        /// What happens to the node when the BT issues a bulk read order
        /// </summary>
        /// <param name="proxyData"></param>
        public virtual void ReadProxyParams(BT_ProxyData proxyData) { }

        public static implicit operator BT_ProxyData(TreeNode node)
        {
            return node.ToProxy();
        }

        /// <summary>
        /// Clears children through the whole subtree, bottom up, leaving every node childless.
        /// Parent links are left in place.
        /// </summary>
        public virtual void SetSafe()
        {
            foreach (var child in children)
            {
                child.SetSafe();
            }
            children.Clear();
        }

        /// <summary>
        /// Finds the next node in the hierarchy (for use in the Behavior Tree's iterator)
        /// </summary>
        /// <returns></returns>
        public TreeNode Next()
        {
            // A node with children steps to its first child. A leaf climbs until some ancestor has
            // a following sibling.
            if (children.Count == 0)
            {
                TreeNode current = this;
                while (current.parent != null)
                {
                    var parent = current.parent;
                    if (current.parent != null)
                    {
                        for (int i = 0; i < parent.children.Count; i++)
                        {
                            if (parent.children[i] == current)
                            {
                                // The last child has no next sibling, so the search moves up a
                                // level.
                                if (i < parent.children.Count - 1)
                                {
                                    return parent.children[i + 1];
                                }
                            }
                        }
                    }

                    current = parent;
                }

            }
            else
            {
                return children[0];
            }

            // Reaching the root without a next sibling ends the walk.
            return null;
        }

        public abstract void AddNode(TreeNode node);

        public abstract TreeNode Clone();

        public abstract BT_ProxyData ToProxy();

    }
}
