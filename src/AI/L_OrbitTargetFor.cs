/*
 * Leaf that sends an agent to a point at a random distance from the Player and keeps it working
 * there for a set time. Start resets the timer, draws a radius, clears the cached point and reads
 * TargetAnglePos, which finds the Player and chooses the point, then publishes it as
 * "MyTargetPosition" and adds the Player layer to the agent's avoid mask. Update moves toward the
 * point and calls Aim whenever MoveTowards reports arrival. End clears "MyTargetPosition", and End
 * and Cancel both remove the layer again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AI
{
    public class L_OrbitTargetFor : LeafNode
    {
        private float radius = 10f;
        private float duration;
        private float timeElapsed = 0f;
        private float radiusMin;
        private float radiusMax;

        private float targetAngle;

        private Transform targetedPos;
        private Vector3 tPos = Vector3.zero;

        public override string Name { get { return $"Orbit Target For {duration}"; } }

        public Vector3 TargetAnglePos
        {
            get
            {
                // Vector3.zero doubles as the "not yet chosen" marker, so the point is picked once
                // per run (Start clears it) and cached; a point lying exactly at the origin would be
                // picked again on every read.
                if (tPos == Vector3.zero)
                {
                    targetedPos = GameObject.FindAnyObjectByType<Player>().transform;

                    tPos = FindTargetPos(targetedPos.position);
                }

                return tPos;
            }
        }

        public L_OrbitTargetFor(TreeNode _parent, BehaviorTree _tree, float duration) : base(_parent, _tree)
        {
            this.duration = duration;
            this.nodeClass = BTNodeClasses.L_OrbitTargetFor;
            this.nodeType = NodeType.Leaf;
        }

        private Vector3 FindTargetPos(Vector3 firePos)
        {
            // Twelve horizontal directions 30 degrees apart, starting at world forward: index 0 is
            // +Z and index 3 is +X.
            int numDirections = 12;

            List<int> openIndex = new List<int>();
            float testAngle = 0f;
            float angleIncrement = 360f / numDirections;

            for (int i = 0; i < numDirections; i++)
            {

                Vector3 dir = AngleToVector(testAngle);
                dir.Normalize();

                // A direction is open when a ray on the Default layer hits nothing within radius,
                // or hits no nearer than three quarters of it; with radius 8 a hit at 6.5 is open
                // and a hit at 5 is not.
                if (Physics.Raycast(new Ray(firePos, dir), out RaycastHit hit, radius, 1 << LayerMask.NameToLayer("Default")))
                {
                    if (hit.distance >= 0.75 * radius)
                    {
                        openIndex.Add(i);
                    }
                }
                else
                {
                    openIndex.Add(i);
                }

                testAngle += angleIncrement;
            }

            //Randomly pick one of the open directions, or of all of them when none is open
            int index = openIndex.Count > 0 ? openIndex[Random.Range(0, openIndex.Count)] : Random.Range(0, numDirections);

            // For example index 3 with radius 8 gives firePos + (8, 0, 0).
            return firePos + AngleToVector(angleIncrement * index).normalized * radius;
        }

        Vector3 AngleToVector(float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, Vector3.up);
            return q * Vector3.forward;
        }

        public override void Start()
        {
            base.Start();

            timeElapsed = 0.0f;

            // Random.Range is inclusive of both ends here; with radiusMin and radiusMax left at 0
            // the radius is 0 and the point falls on the Player's own position.
            radius = Random.Range(radiusMin, radiusMax);
            tPos = Vector3.zero;

            // Reading the property right after clearing tPos forces a fresh Player lookup and
            // point choice for this run.
            this.tree.bb.UpdateValue("MyTargetPosition", TargetAnglePos);

            tree.MyAgent.AddAvoidMaskLayer(LayerMask.NameToLayer("Player"));
        }

        public override void Cancel()
        {
            base.Cancel();
            tree.MyAgent.RemoveAvoidMaskLayer(LayerMask.NameToLayer("Player"));
        }

        public override void End()
        {
            base.End();

            this.tree.bb.UpdateValue("MyTargetPosition", Vector3.zero);
            tree.MyAgent.RemoveAvoidMaskLayer(LayerMask.NameToLayer("Player"));
        }

        public override NodeState Update(float dt)
        {
            // The check comes before adding dt, so with duration 1 and dt 0.4 the elapsed time
            // goes 0.4, 0.8, 1.2 and Complete is returned on the fourth call.
            if (timeElapsed >= duration)
            {
                return NodeState.Complete;
            }

            timeElapsed += dt;

            if (tree.MyAgent.MoveTowards(TargetAnglePos, 1.0f, 5.0f, false, 0.5f))
            {
                tree.MyAgent.GetComponent<Enemy>().Aim();
            }

            return NodeState.Working;
        }
        public override TreeNode Clone()
        {
            L_OrbitTargetFor clone = new L_OrbitTargetFor(Parent, this.tree, duration);

            for (int i = 0; i < this.children.Count; i++)
            {
                clone.AddNode(children[i].Clone());
            }

            // The constructor takes only duration, so the radius bounds are copied by hand.
            clone.radiusMax = this.radiusMax;
            clone.radiusMin = this.radiusMin;

            return clone;
        }

        public override BT_ProxyData ToProxy()
        {
            BT_ProxyData proxyData = base.ToProxy();

            proxyData.floatParam = new List<float> { this.duration, this.radiusMin, this.radiusMax };
            proxyData.floatParamName = new List<string> { "Duration", "Min Radius", "Max Radius" };

            return proxyData;
        }

        public override void ReadProxyParams(BT_ProxyData proxyData)
        {
            base.ReadProxyParams(proxyData);

            // An empty proxy is filled with the current values; a shorter list updates only the
            // entries it has, so two items set duration and radiusMin and keep radiusMax.
            if (proxyData.floatParam == null || proxyData.floatParam.Count == 0)
            {
                proxyData.floatParam = new List<float> { this.duration, this.radiusMin, this.radiusMax };
                return;
            }

            this.duration = proxyData.floatParam[0];

            if (proxyData.floatParam.Count >= 2)
            {
                this.radiusMin = proxyData.floatParam[1];
            }

            if (proxyData.floatParam.Count >= 3)
            {
                this.radiusMax = proxyData.floatParam[2];
            }
        }
    }
}
