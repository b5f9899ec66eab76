/*
 * Base for decorator nodes, which hold at most one child: AddNode refuses a second child,
 * SafeAddNode replaces the existing one, and ToProxy serializes the node together with that child.
 */
using System;
using UnityEngine;
namespace AI
{
	public abstract class DecoratorNode : TreeNode
	{

		public DecoratorNode(TreeNode _parent, BehaviorTree _tree) : base(_parent, _tree)
		{ }

		public override void AddNode(TreeNode node)
		{
			if (children.Count > 0)
				throw new Exception("Decorators can only have one child");

			if (!children.Contains(node))
			{
				children.Add(node);
				SetParentOfChild(node);
			}

		}

		/// <summary>
		/// RemoveNode(0) clears the old child's parent before the new child is attached. Passing
		/// the current child removes it and then adds it back.
		/// </summary>
		public override void SafeAddNode(TreeNode child)
		{
			if (children.Count > 0)
				RemoveNode(0);
			if (!children.Contains(child))
			{
				children.Add(child);
				SetParentOfChild(child);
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

			foreach (var child in children)
			{
				proxyData.Children.Add(child);
			}
			return proxyData;
		}
	}
}
