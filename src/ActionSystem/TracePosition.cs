using UnityEngine;
using static Easing;

namespace ActionSystem {
    public class TracePosition : TargetedAction {
        GameObject traceTarget;
        float lerpSpeed;
        Vector3 offset;

        public TracePosition(GameObject traceTarget, GameObject target, float lerpSpeed, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType, target) {
            this.traceTarget = traceTarget;
            this.lerpSpeed = lerpSpeed;
        }

        public override void Start() {
            base.Start();
            // The offset is captured at Start and kept for the whole action.
            offset = target.transform.position - traceTarget.transform.position;
        }

        public override bool Execute(float dt) {
            // dt times lerpSpeed is the lerp factor, so each frame closes that fraction of the gap.
            // For example, dt 0.016 at speed 1 closes 1.6%.
            target.transform.position = Vector3.Lerp(target.transform.position, traceTarget.transform.position + offset, dt * lerpSpeed);
            return IsDone;
        }
    }
}
