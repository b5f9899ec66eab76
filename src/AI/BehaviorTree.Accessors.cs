/*
 * Gives read access to the tree's root node; ToString keeps the default object text.
 */
using System;
using UnityEngine;

namespace AI
{
    public partial class BehaviorTree
    {


        public TreeNode GetRoot()
        {
            return root;
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
