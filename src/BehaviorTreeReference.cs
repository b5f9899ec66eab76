/*
 * ScriptableObject that stores a behavior tree as a flat list of proxy records and rebuilds the
 * live node graph on demand. Reading Tree calls ProxyToTree when there is no tree or no root.
 * Entry 0 becomes the root, childrenRef indices are resolved into Children lists, and
 * CreateNodeChildren recurses depth-first through BT_Utility. TreeToProxy goes the other way: it
 * numbers the nodes in traversal order and stores each child link as the child's index.
 */
using System.Collections.Generic;
using UnityEngine;
using AI;



[CreateAssetMenu(fileName = "NewBehaviorTree", menuName = "AI/Behavior Tree Reference")]
public class BehaviorTreeReference : ScriptableObject
{

    BehaviorTree tree;
    [SerializeField]
    public BehaviorTree Tree { get { if (tree == null || !tree.HasRoot()) { tree = ProxyToTree(); } return tree; } set { tree = value; } }

    public string MyName;
    public List<BT_ProxyData> proxyTree;


    public BehaviorTree ProxyToTree()
    {
        BehaviorTree resultTree = new BehaviorTree();
        // Entry 0 is the root; an empty proxyTree throws here.
        BT_ProxyData node = proxyTree[0];
        // Children are resolved only when the root has none. If the root is already linked, every
        // entry is assumed linked, so repeated builds do not duplicate children.
        if (node.Children == null || node.Children.Count == 0)
        {
            // Populate Children
            for (int i = 0; i < proxyTree.Count; i++)
            {
                for (int j = 0; j < proxyTree[i].childrenRef.Count; j++)
                {
                    // Example: childrenRef [1,2] on entry 0 makes entries 1 and 2 its children, in
                    // that order.
                    proxyTree[i].Children.Add(proxyTree[proxyTree[i].childrenRef[j]]);
                }
            }
        }
        // A None root leaves the tree without a root, so Tree's getter rebuilds on every read.
        if (!node.IsNull)
        {
            TreeNode nodeTree = BT_Utility.CreateNodeRaw(resultTree, node.nodeClass);
            resultTree.SetRoot(nodeTree);
            nodeTree.EditorWindowPosition = node.position;
            nodeTree.ReadProxyParams(node);

            CreateNodeChildren(resultTree, nodeTree, node);
        }

        return resultTree;
    }
    /// <summary>
    /// A proxy listed under two parents is built twice, as two separate nodes.
    /// </summary>
    private void CreateNodeChildren(BehaviorTree tree, TreeNode parent, BT_ProxyData proxyParent)
    {
        for (int i = 0; i < proxyParent.Children.Count; i++)
        {

            TreeNode node = BT_Utility.CreateNodeRaw(tree, proxyParent.Children[i].nodeClass);
            parent.AddNode(node);
            node.EditorWindowPosition = proxyParent.Children[i].position;
            node.ReadProxyParams(proxyParent.Children[i]);
            CreateNodeChildren(tree, node, proxyParent.Children[i]);
        }
    }

    public List<BT_ProxyData> TreeToProxy(BehaviorTree tree)
    {

        // Numbering must come before the walk, because childrenRef is filled from each node's
        // nodeIndex.
        tree.Number();
        BehaviorTree.BehaviorTreeIterator iterator = new BehaviorTree.BehaviorTreeIterator(tree);

        proxyTree.Clear();

        // Convert Bt into a list
        int sanity = 0;
        while (iterator.Get() != null)
        {

            proxyTree.Add((BT_ProxyData)iterator.Get());
            int idx = proxyTree.Count - 1;
            Debug.Log("IDX " + idx);
            iterator.Next();
            sanity++;
            // Caps the walk at just over 1000 steps in case Next never returns null.
            if (sanity > 1000)
            {
                Debug.Log("Infinite loop");
                break;
            }
        }
        // Populate serializeable childRefs with idx of their children
        for (int i = 0; i < proxyTree.Count; i++)
        {
            proxyTree[i].childrenRef.Clear();
            for (int j = 0; j < proxyTree[i].Children.Count; j++)
            {
                Debug.Log("Child Value " + proxyTree[i].Children[j].nodeIndex);
                proxyTree[i].childrenRef.Add(proxyTree[i].Children[j].nodeIndex);
            }
        }
        return proxyTree;
    }


}
