using System.Collections.Generic;
using UnityEngine;

namespace AI
{
    /// <summary>
    /// Leaf node that lets the enemy look around until Enemy.Look reports it should stop or a
    /// countdown runs out.
    /// </summary>
    public class L_Look : LeafNode
    {
        // local variables and properties

        /**@brief Timer for how long the process should go*/
        private float duration;

        public override string Name { get { return "Look Node"; } }

        // functions

        /**@brief class constructor which takes in a duration
         * @param [in] _parent the parent node
         * @param [in] _tree the tree this node belongs to
         * @param [in] dur how long the node should keep looking
         */
        public L_Look(TreeNode _parent, BehaviorTree _tree, float dur)
            : base(_parent, _tree)
        {
            this.nodeType = NodeType.Leaf;
            this.nodeClass = BTNodeClasses.L_Look;
            this.duration = dur;
        }

        /**@brief invoked when the node starts
         */
        public override void Start()
        {
            base.Start();

            // The countdown lives on the blackboard under "LookTimer", so anything else reading or
            // writing that key shares this timer.
            tree.bb.UpdateValue("LookTimer", duration);
        }

        /**@brief the main loop of the node, makes the agent look around
         * @param [in] dt the current delta time
         * @return Complete if the agent stops looking or the timer runs out
         *         Working otherwise
         */
        public override NodeState Update(float dt)
        {
            bool shouldStopLook = tree.MyAgent.GetComponent<Enemy>().Look();

            // Counts down with Time.deltaTime rather than the dt passed in, so a tree ticked with
            // a scaled or custom dt does not change how long the look lasts.
            float timer = tree.bb.GetValue("LookTimer").floatVal - Time.deltaTime;
            tree.bb.UpdateValue("LookTimer", timer);

            // Look is called before the timer check, so the agent looks on the final update as
            // well.
            if (shouldStopLook || timer <= 0f)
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
            L_Look clone = new L_Look(Parent, this.tree, duration);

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

            // Missing or empty params leave duration unchanged and write it back to the proxy.
            if (proxyData.floatParam == null || proxyData.floatParam.Count == 0)
            {
                proxyData.floatParam = new List<float> { this.duration };
                return;
            }

            this.duration = proxyData.floatParam[0];
        }
    }
}
