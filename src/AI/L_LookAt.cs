/*
 * Leaf that keeps an Enemy agent facing a point from the blackboard while the "IsCutsceneTarget"
 * flag is set. Start loads "LookTimer" with duration and reads "lookAt" once, so a later change to
 * that entry does not redirect a running node. Update turns the agent toward the cached point,
 * counts the timer down by frame time and completes once the flag reads false. duration is set
 * only through proxy params and Clone.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AI
{
    public class L_LookAt : LeafNode
    {
        private float duration;
        private Vector3 lookAt;

        public L_LookAt(TreeNode _parent, BehaviorTree _tree) : base(_parent, _tree)
        {
            this.nodeType = NodeType.Leaf;
            this.nodeClass = BTNodeClasses.L_LookAt;
        }

        public override string Name { get { return "Look At Node"; } }

        public override void Start()
        {
            base.Start();

            tree.bb.UpdateValue("LookTimer", duration);
            lookAt = tree.bb.GetValue("lookAt").vecVal;
        }

        public override NodeState Update(float dt)
        {
            tree.MyAgent.GetComponent<Enemy>().LookAtPosition(lookAt);

            // For example a timer of 2 after a 0.016 s frame becomes 1.984; it keeps falling below
            // 0 while the node runs.
            float timer = tree.bb.GetValue("LookTimer").floatVal - Time.deltaTime;
            tree.bb.UpdateValue("LookTimer", timer);

            // The returned state depends only on this flag, not on the timer.
            if (!tree.bb.GetBool("IsCutsceneTarget"))
            {
                return NodeState.Complete;
            }
            else
            {
                return NodeState.Working;
            }
        }

        public override TreeNode Clone()
        {
            // The constructor takes no duration, so it is copied by hand.
            L_LookAt clone = new L_LookAt(Parent, this.tree);
            clone.duration = this.duration;

            for (int i = 0; i < this.children.Count; i++)
            {
                clone.AddNode(children[i].Clone());
            }

            return clone;
        }

        public override BT_ProxyData ToProxy()
        {
            BT_ProxyData proxyData = base.ToProxy();

            proxyData.floatParam = new List<float> { this.duration };
            proxyData.floatParamName = new List<string> { "LookTimer" };

            return proxyData;
        }

        public override void ReadProxyParams(BT_ProxyData proxyData)
        {
            base.ReadProxyParams(proxyData);

            // A proxy with no float params is filled with the current duration, and duration is
            // left as it was.
            if (proxyData.floatParam == null || proxyData.floatParam.Count == 0)
            {
                proxyData.floatParam = new List<float> { this.duration };
                return;
            }

            this.duration = proxyData.floatParam[0];
        }
    }
}
