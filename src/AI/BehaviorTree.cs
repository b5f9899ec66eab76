using UnityEngine;

namespace AI
{
	/// <summary>
	/// Wraps a root node with a blackboard and an owning agent. Update ticks the root once per
	/// call.
	/// </summary>
	[System.Serializable]
	public partial class BehaviorTree
	{
		[SerializeField]
		TreeNode root;

		AIAgent agent;

		bool isFrozen;

		public Blackboard bb;



		public AIAgent MyAgent { get { return agent; } }

		public BehaviorTree(BehaviorTree other)
		{
			// The copy gets a deep clone of the nodes, re-pointed at this tree, plus its own
			// blackboard copy. The agent is not copied.
			root = other.root.Clone();
			root.SetTree(this);
			bb = new Blackboard(other.bb);
		}

		public BehaviorTree()
		{
			bb = new Blackboard();
		}


		/// <summary>
		/// Set the root node for this tree
		/// </summary>
		/// <param name="root"></param>
		public void SetRoot(TreeNode root)
		{
			this.root = root;
			root.SetTree(this);
		}

		/// <summary>
		/// Does this tree have a root node?
		/// </summary>
		/// <returns></returns>
		public bool HasRoot() { return root != null; }

		/// <summary>
		/// Sets the agent for this tree
		/// </summary>
		/// <param name="agent"></param>
		public void SetAgent(AIAgent agent)
		{
			this.agent = agent;
		}


		/// <summary>
		/// Update this tree. 
		/// </summary>
		/// <param name="dt">the passed time from the previous frame to this one</param>
		public void Update(float dt)
		{
			if (root == null)
			{
				return;
			}

			// While frozen, no node is ticked, so the running nodes keep their state until
			// unfreeze.
			if (isFrozen)
			{
				return;
			}

			root.Update(dt);

		}

		/// <summary>
		/// Get a string which stores information about the deepest decendents of the tree
		/// </summary>
		/// <returns></returns>
		public string PrintString()
		{
			// Throws if there is no root.
			return root.FindDeepestString();
		}

		/// <summary>
		/// Assigns indexes in depth-first pre-order, using the same walk as Next.
		/// </summary>
		internal void Number()
		{
			TreeNode currentNode = root;
			int index = 0;
			while (currentNode != null)
			{
				currentNode.nodeIndex = index;
				Debug.Log(index);
				index++;
				currentNode = currentNode.Next();
			}
		}

		internal void Freeze()
		{
			isFrozen = true;
		}


		public void Unfreeze()
		{
			isFrozen = false;
		}



		/// <summary>
		/// Depth-first pre-order walk starting at the root. Node becomes null once the walk is
		/// finished.
		/// </summary>
		public class BehaviorTreeIterator
		{
			TreeNode current;
			BehaviorTree tree;
			public TreeNode Node { get { return current; } }

			public BehaviorTreeIterator(BehaviorTree targetTree)
			{
				tree = targetTree;
				current = targetTree.root;
			}

			public void Next()
			{
				if (current == null)
				{
					return;
				}
				current =  current.Next();

			}

			public TreeNode Get()
			{
				return current;
			}


		}


	}

}
