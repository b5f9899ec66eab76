/*
 * Sets the target's Rigidbody velocity once at Start to its forward direction times force, so
 * force acts as a speed, and zeroes it at End; nothing holds the velocity in between. Execute and
 * End stop touching a target that has been destroyed.
 */
using UnityEngine;
using static Easing;

namespace ActionSystem {
    public class MoveForward : TargetedAction {
        private float force;

        public MoveForward(float forceN, GameObject target, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType, target) {
            force = forceN;
        }

        public override void Start() {
            base.Start();
            target.GetComponent<Rigidbody>().velocity = target.transform.forward * force;
        }

        public override bool Execute(float dt) {
            if (target == null) { return true; }
            return IsDone;
        }

        public override void End() {
            base.End();
            if (target == null) { return; }
            target.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
        }
    }
}
