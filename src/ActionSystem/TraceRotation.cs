/*
 * Keeps the target's world rotation at the Euler offset from traceTarget that it had at Start,
 * closing the gap by dt × lerpSpeed each frame; Vector3.Lerp clamps that factor at 1, at which
 * point the target snaps.
 */
using UnityEngine;
using static Easing;

namespace ActionSystem {
    public class TraceRotation : TargetedAction {
        GameObject traceTarget;
        float lerpSpeed;
        Vector3 offset;

        public TraceRotation(GameObject traceTarget, GameObject target, float lerpSpeed, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType, target) {
            this.traceTarget = traceTarget;
            this.lerpSpeed = lerpSpeed;
        }

        public override void Start() {
            base.Start();
            // A plain difference of Euler angles: target y 30 against traceTarget y 10 gives 20,
            // kept for the whole action.
            offset = target.transform.rotation.eulerAngles - traceTarget.transform.rotation.eulerAngles;
        }

        public override bool Execute(float dt) {
            // The Euler values are lerped by dt times lerpSpeed each frame, so angles near the 0/360
            // wrap can swing the long way.
            Vector3 euler = Vector3.Lerp(target.transform.rotation.eulerAngles, traceTarget.transform.rotation.eulerAngles + offset, dt * lerpSpeed);
            target.transform.rotation = Quaternion.Euler(euler);
            return IsDone;
        }
    }
}
