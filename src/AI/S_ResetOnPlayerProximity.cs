/*
 * A service that restarts its child when the player comes closer than a set distance, after an
 * initial wait. Start finds the Player in the scene and loads the wait timer. PingNotify counts
 * that timer down, and once it reaches zero compares the distance on every tick, returning true to
 * make ServiceNode cancel and restart the child. Nothing fires while "IsEngaged" is true, and
 * D_IsTargetOpen sets that flag for the length of its run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AI
{
    public class S_ResetOnPlayerProximity : ServiceNode
    {
        /// <summary>
        /// This is the distance threshold. The test is strictly less-than, so a player exactly at
        /// this distance does not trigger a restart.
        /// </summary>
        float closestDistance;
        /// <summary>
        /// The number of seconds after Start before distance checks begin; it is also the value
        /// saved to the proxy.
        /// </summary>
        float maxDistanceCheckTimer;
        float timer;
        Player player;

        public override string Name => "Reset On Player Proximity";

        public S_ResetOnPlayerProximity(TreeNode _parent, BehaviorTree _tree, float close, float distTimer)
            : base(_parent, _tree)
        {
            this.nodeClass = BTNodeClasses.S_ResetOnPlayerProximity;
            this.closestDistance = close;
            this.maxDistanceCheckTimer = distTimer;
        }

        public override void Start()
        {
            base.Start();
            if (player == null)
                player = Object.FindObjectOfType<Player>();

            timer = maxDistanceCheckTimer;
        }

        protected override bool PingNotify(float dt)
        {
            if (tree.MyAgent == null)
                return false;

            // A player that did not exist yet when Start ran is looked up again until it appears.
            if (player == null)
                player = Object.FindObjectOfType<Player>();
            if (player == null)
                return false;

            // Returning here also pauses the countdown, so time spent engaged does not shorten the
            // wait.
            if (tree.bb.Contains("IsEngaged") && tree.bb.GetBool("IsEngaged"))
                return false;

            // Example: with a timer of 2 and dt of 0.5, four ticks bring it to 1.5, 1, 0.5 and 0,
            // and the fifth tick is the first to measure distance. The timer is not refilled after
            // a trigger, so every later tick in range fires again.
            if (timer <= 0.0f)
            {
                if ((tree.MyAgent.transform.position - player.transform.position).magnitude < closestDistance)
                {
                    return true;
                }
            }
            else
            {
                timer -= dt;
            }
            return false;
        }

        public override TreeNode Clone()
        {
            S_ResetOnPlayerProximity node = new S_ResetOnPlayerProximity(parent, tree, closestDistance, maxDistanceCheckTimer);
            node.AddNode(children[0].Clone());
            return node;
        }

        public override BT_ProxyData ToProxy()
        {
            BT_ProxyData data = base.ToProxy();
            data.floatParam = new List<float>() { closestDistance, maxDistanceCheckTimer };
            data.floatParamName = new List<string>() { "Closest Distance", "Distance Timer" };
            return data;
        }

        public override void ReadProxyParams(BT_ProxyData proxyData)
        {
            base.ReadProxyParams(proxyData);
            if (proxyData.floatParam == null || proxyData.floatParam.Count == 0)
            {
                proxyData.floatParam = new List<float>() { closestDistance, maxDistanceCheckTimer };
                return;
            }
            closestDistance = proxyData.floatParam[0];
            // A proxy list with one entry updates only the distance and keeps the current timer.
            if (proxyData.floatParam.Count >= 2)
            {
                maxDistanceCheckTimer = proxyData.floatParam[1];
            }
        }
    }
}
