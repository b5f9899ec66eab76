/*
 * A leaf that reports Working until a set number of seconds of dt has built up, and Complete after
 * that. Start clears the elapsed time, so each run waits the full delay, and a delay of zero or
 * less completes on the first tick. The delay is saved to and loaded from the editor proxy as a
 * float parameter named "Timer".
 */
using System.Collections.Generic;
using UnityEngine;

namespace AI
{
    public class WaitNode : LeafNode
    {
        float delay;
        float timeElapsed;

        public WaitNode(TreeNode _parent, BehaviorTree _tree, float duration)
            : base(_parent, _tree)
        {
            this.delay = duration;
        }

        public override string Name => "Wait";

        public override void Start()
        {
            base.Start();
            this.timeElapsed = 0.0f;
        }

        public override NodeState Update(float dt)
        {
            // Example: with a delay of 1.5 and dt of 0.5, the elapsed time reaches 0.5 and 1.0
            // (Working) and then 1.5 on the third tick, which meets the >= test and completes.
            timeElapsed += dt;
            if (timeElapsed >= delay)
                return NodeState.Complete;
            return NodeState.Working;
        }

        public override TreeNode Clone()
        {
            WaitNode node = new WaitNode(Parent, tree, delay);
            for(int i = 0; i < children.Count; ++i)
            {
                node.AddNode(children[i].Clone());
            }
            return node;
        }
        public override BT_ProxyData ToProxy()
        {
            BT_ProxyData data = base.ToProxy();
            data.floatParam = new List<float>() { delay };
            data.floatParamName = new List<string>() { "Timer" };
            return data;
        }

        public override void ReadProxyParams(BT_ProxyData proxyData)
        {
            base.ReadProxyParams(proxyData);
            // A proxy without float parameters gets the current delay written into it, and the
            // node keeps that delay.
            if (proxyData.floatParam == null || proxyData.floatParam.Count == 0)
            {
                proxyData.floatParam = new List<float>() { delay };
                return;
            }
            delay = proxyData.floatParam[0];
        }
    }
}
