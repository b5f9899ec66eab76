/*
 * Flat serializable record of one behavior-tree node: its class, its named float and int
 * parameters and its editor position. Links to children are kept as list indices in childrenRef.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BT_ProxyData
{
    public AI.TreeNode.BTNodeClasses nodeClass;
    public List<float> floatParam;
    public List<string> floatParamName;
    public List<int> intParam;
    public List<string> intParamName;

    public Vector2 position;

    /// <summary>
    /// Not serialized, so the links must be rebuilt from childrenRef after loading.
    /// </summary>
    [System.NonSerialized]
    private List<BT_ProxyData> children;
    [HideInInspector]
    public List<BT_ProxyData> Children { get => children; }
    public int nodeIndex;
    public List<int> childrenRef;

    public BT_ProxyData()
    {

        childrenRef = new List<int>();
        children = new List<BT_ProxyData>();
    }
    public bool IsNull { get => nodeClass == AI.TreeNode.BTNodeClasses.None; }
    public void CreateChildren()
    {
        children = new List<BT_ProxyData>();
    }
}
