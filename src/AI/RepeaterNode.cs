/*
 * A decorator that reruns its single child until it has completed repeatCount times, reporting
 * Working in between so the parent keeps ticking it. A failure of the child ends the run at once
 * with Failed. The number of completions is kept in timesRepeated, which End and CleanUp clear, so
 * a new run starts from zero. The count is also saved to the editor proxy as an int parameter and
 * read back from it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AI
{
    public class RepeaterNode : DecoratorNode
    {
        /// <summary>
        /// This is the target number of completions; a value of one or less makes the first
        /// completion final.
        /// </summary>
        private int repeatCount;
        /// <summary>
        /// Counts completions in the current run, and only End and CleanUp reset it.
        /// </summary>
        private int timesRepeated;

        public RepeaterNode(TreeNode _parent, BehaviorTree _tree, int count)
            : base(_parent, _tree)
        {
            this.nodeType = NodeType.Decorator;
            this.nodeClass = BTNodeClasses.D_Repeater;
            this.repeatCount = count;
        }

        public override string Name => $"Repeater x{repeatCount}";

        public override NodeState Update(float dt)
        {
            // you can't repeat anything if we don't have anything!
            if (children.Count == 0)
                return NodeState.Complete;

            if (children[0].FirstTimeEntry)
                children[0].Start();

            // get the result of the decorated child node;
            NodeState result = children[0].Update(dt);

            // if the child node reports complete, increment repeat counter
            if (result == NodeState.Complete)
            {
                children[0].End();
                // Example with repeatCount 3: the first and second completions leave timesRepeated
                // at 1 and 2, both below 3, so Working is returned. The third completion reaches
                // 3, and Complete passes through.
                ++timesRepeated;

                // if we haven't run out of repeats, reset the child to running
                if (timesRepeated < repeatCount)
                    result = NodeState.Working;
            }
            else if (result == NodeState.Failed)
                children[0].End();

            // return the state of the repeater node
            return result;
        }

        public override void CleanUp()
        {
            base.CleanUp();
            this.timesRepeated = 0;
        }

        public override void End()
        {
            base.End();
            this.timesRepeated = 0;
        }
        public override TreeNode Clone()
        {
            RepeaterNode node = new RepeaterNode(Parent, tree, repeatCount);
            for (int i = 0; i < children.Count; ++i)
            {
                node.AddNode(children[i].Clone());
            }
            return node;
        }

        public override BT_ProxyData ToProxy()
        {
            BT_ProxyData data = base.ToProxy();

            // Save parameters to base
            data.intParamName = new List<string>() { "Repeat Count" };
            data.intParam = new List<int>() { repeatCount };
            return data;
        }

        public override void ReadProxyParams(BT_ProxyData proxyData)
        {
            base.ReadProxyParams(proxyData);

            // When the saved proxy has no int parameters, the current count is written into it so
            // the editor has a value to show, and the node keeps its own count.
            if (proxyData.intParam == null || proxyData.intParam.Count == 0)
            {
                proxyData.intParam = new List<int>() { repeatCount };
                return;
            }

            repeatCount = proxyData.intParam[0];
        }
    }
}
