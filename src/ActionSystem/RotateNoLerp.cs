/*
 * Steps the Euler angles themselves linearly by PercentDone instead of interpolating rotations, so
 * the turn follows the numbers: start 350 and end 10 about y sweeps 340° back through 180, and end
 * 720 from 0 spins two full turns.
 */
using UnityEngine;
using static Easing;

namespace ActionSystem {
    public class RotateNoLerp : TargetedAction {
        Vector3 start;
        Vector3 end;

        bool useCurrent = false;

        public RotateNoLerp(Vector3 targetRotation, Vector3 startRot, GameObject target, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType, target) {
            end = targetRotation;
            start = startRot;
            useCurrent = false;
        }

        public RotateNoLerp(Vector3 targetRotation, GameObject target, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType, target) {
            end = targetRotation;
            // Replaced in Start, since useCurrent is set.
            start = target.transform.localRotation.eulerAngles;
            useCurrent = true;
        }

        public override void Start() {
            base.Start();
            if (useCurrent) {
                // The start is read from localRotation, which Execute writes.
                start = target.transform.localRotation.eulerAngles;
            }
        }

        public override bool Execute(float dt) {
            // A destroyed target reports done rather than throwing.
            if (target == null) { return true; }
            // For example, start (0, 0, 0) and end (0, 720, 0) at PercentDone 0.5 give (0, 360,
            // 0), one full turn done. A start read from eulerAngles lies in the 0 to 360 range,
            // while end can be any value.
            Vector3 currentEuler = start + (end - start) * PercentDone;
            target.transform.localRotation = Quaternion.Euler(currentEuler.x, currentEuler.y, currentEuler.z);
            return IsDone;
        }
    }
}
