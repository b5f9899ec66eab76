/*
 * Behavior-tree control nodes that tick one child at a time and turn the children's results into
 * their own. ControlNode holds the index of the child being run, resets it on Start and CleanUp,
 * and serializes itself together with its children. SequenceNode walks its children in order until
 * one fails, SelectorNode walks them until one completes, and RandomSelectorNode runs a single
 * child chosen in Start. Each Update calls the current child's Start when that child's
 * FirstTimeEntry flag is set and its End once it finishes, so the child is started again the next
 * time it is reached.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace AI
{
	public abstract class ControlNode : TreeNode
	{
		/// <summary>
		/// Position of the child being ticked; the subclasses move it forward, and an index equal
		/// to the child count means every child has been tried.
		/// </summary>
		protected int index;
		public ControlNode(TreeNode _parent, BehaviorTree _tree) : base(_parent, _tree)
		{
			index = 0;
			nodeType = NodeType.Control;
		}

		public override void Start()
		{
			base.Start();
			index = 0;
		}

		public override void CleanUp()
		{
			base.CleanUp();
			index = 0;
		}

		/// <summary>
		/// A node already in the list is ignored, and SetParentOfChild removes the node from any
		/// previous parent's list, so a node sits in only one children list.
		/// </summary>
		public override void AddNode(TreeNode node)
		{
			if (!children.Contains(node))
			{
				children.Add(node);
				SetParentOfChild(node);
			}
		}

		public override BT_ProxyData ToProxy()
		{
			BT_ProxyData proxyData = new BT_ProxyData();
			proxyData.nodeClass = this.nodeClass;
			proxyData.position = this.EditorWindowPosition;
			proxyData.nodeIndex = this.nodeIndex;
			if (proxyData.Children == null)
				proxyData.CreateChildren();

			// Each child goes through TreeNode's implicit conversion, which calls the child's own
			// ToProxy, so the whole subtree is serialized recursively.
			foreach (var child in children)
			{
				proxyData.Children.Add(child);
			}
			return proxyData;
		}
	}

	public class SequenceNode : ControlNode
	{

		public SequenceNode(TreeNode _parent, BehaviorTree _tree) : base(_parent, _tree)
		{
			nodeClass = BTNodeClasses.C_Sequence;
		}

		public override string Name { get { return "Sequence Node"; } }

		/// <summary>
		/// Children are cloned recursively, and AddNode re-parents each cloned child to the new
		/// node rather than to this one.
		/// </summary>
		public override TreeNode Clone()
		{
			SequenceNode t = new SequenceNode(Parent, tree);
			for (int i = 0; i < children.Count; i++)
			{
				t.AddNode(children[i].Clone());
			}
			return t;
		}

		/// <summary>
		/// Runs one child per tick and reports Working while a child is pending or has just
		/// completed. For two children that complete at once: tick 1 finishes child 0, tick 2
		/// finishes child 1, and tick 3 returns Complete.
		/// </summary>
		public override NodeState Update(float dt)
		{
			if (children.Count == 0)
				return NodeState.Complete;



			// The whole sequence reports Complete one tick after its last child completes, and the
			// index is reset so the next run starts at the first child.
			if (index >= children.Count)
			{
				index = 0;
				return NodeState.Complete;
			}

			if (children[index].FirstTimeEntry)
			{
				children[index].Start();
			}

			NodeState state = children[index].Update(dt);

			if (state == NodeState.Failed)
			{
				// The failed child is ended, so it starts afresh on the next run.
				children[index].End();
				index = 0;
				return NodeState.Failed;
			}

			if (state == NodeState.Complete)
			{
				children[index].End();
				index =  index + 1;
			}

			return NodeState.Working;

		}


	}

	public class SelectorNode : ControlNode
	{

		public SelectorNode(TreeNode _parent, BehaviorTree _tree) : base(_parent, _tree)
		{
			nodeClass = BTNodeClasses.C_Selector;
		}

		public override string Name { get { return "Selector"; } }

		/// <summary>
		/// The mirror of SequenceNode: a failing child moves on to the next child, and the first
		/// child to complete ends the search. If every child fails, Failed is returned on the tick
		/// after the last failure.
		/// </summary>
		public override NodeState Update(float dt)
		{
			if (children.Count == 0)
				return NodeState.Complete;

			if (index >= children.Count)
			{
				index = 0;
				return NodeState.Failed;
			}

			if (children[index].FirstTimeEntry)
				children[index].Start();

			NodeState state = children[index].Update(dt);

			if (state == NodeState.Complete)
			{
				// The completed child is ended, so it starts afresh on the next entry.
				children[index].End();
				index = 0;
				return NodeState.Complete;
			}

			if (state == NodeState.Failed)
			{
				children[index].End();
				index = index + 1;
			}

			return NodeState.Working;
		}

		public override TreeNode Clone()
		{
			SelectorNode t = new SelectorNode(Parent, tree);
			for (int i = 0; i < children.Count; i++)
			{
				t.AddNode(children[i].Clone());
			}

			return t;
		}
	}

	public class RandomSelectorNode : ControlNode
	{
		public RandomSelectorNode(TreeNode _parent, BehaviorTree _tree) : base(_parent, _tree)
		{
			nodeClass = BTNodeClasses.C_Random;
		}

		public override string Name { get { return "Random"; } }

		/// <summary>
		/// Random.Range with integer arguments excludes the upper bound, so the pick is between 0
		/// and Count - 1. It overwrites the 0 set by base.Start.
		/// </summary>
		public override void Start()
		{
			base.Start();
			if (children.Count > 0)
				index = Random.Range(0, children.Count);
			else
				index = 0;
		}

		/// <summary>
		/// Only the child chosen in Start is ticked, and its Complete or Failed result is passed
		/// straight up, so an index left over from an earlier run is reused if Start is not called
		/// again.
		/// </summary>
		public override NodeState Update(float dt)
		{
			if (children.Count == 0)
				return NodeState.Complete;


			if (children[index].FirstTimeEntry)
				children[index].Start();

			NodeState state = children[index].Update(dt);

			if (state == NodeState.Failed)
			{
				children[index].End();
				index = 0;
				return NodeState.Failed;
			}

			if (state == NodeState.Complete)
			{
				children[index].End();
				return NodeState.Complete;
			}

			return NodeState.Working;
		}

		public override TreeNode Clone()
		{
			RandomSelectorNode t = new RandomSelectorNode(Parent, tree);
			for (int i = 0; i < children.Count; i++)
			{
				t.AddNode(children[i].Clone());
			}

			return t;
		}
	}



}
