/*
 * Lerps the target's localScale from startingScale to targetScale by PercentDone. The first
 * constructor takes the start from the current scale at Start; the second fixes it and needs every
 * timing argument. Reverse swaps the two ends.
 */
using UnityEngine;
using static Easing;

namespace ActionSystem {
    public class Scale : TargetedAction {
        public Vector3 targetScale;
        public Vector3 startingScale;

        bool useCurrentScale = true;

        /// <summary>
        /// Blocks by default, unlike the other actions here, whose isBlock defaults to false.
        /// </summary>
        public Scale(Vector3 endScale, GameObject target, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = true, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType, target) {
            targetScale = endScale;
            this.target = target;
            useCurrentScale = true;
        }

        public Scale(Vector3 endScale, Vector3 startScale, GameObject target, float dur, float delay, ActionGroup group, bool isBlock, EaseType easeType)
        : base(dur, delay, group, isBlock, easeType, target) {
            targetScale = endScale;
            this.target = target;
            startingScale = startScale;
            useCurrentScale = false;
        }

        public override void Start() {
            base.Start();
            if (useCurrentScale) {
                startingScale = target.transform.localScale;
            }
        }

        public override bool Execute(float dt) {
            target.transform.localScale = Vector3.Lerp(startingScale, targetScale, PercentDone);

            return IsDone;
        }

        /// <summary>
        /// If Start runs after Reverse with useCurrentScale set, the current scale replaces the
        /// swapped start.
        /// </summary>
        public override void Reverse() {
            base.Reverse();

            Vector3 temp = startingScale;
            startingScale = targetScale;
            targetScale = temp;
        }
    }
}
