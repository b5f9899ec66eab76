/*
 * Turns the target's local rotation from startEuler to rotEuler by PercentDone with
 * Quaternion.Lerp, which takes the shorter arc: 350° to 10° about y turns 20°, not 340°. The start
 * is fixed by the first constructor or read from the current rotation at Start by the second.
 */
using UnityEngine;
using static Easing;

namespace ActionSystem {
    public class Rotate : TargetedAction {
        public Vector3 rotEuler;
        public Vector3 startEuler;

        bool useCurrent = false;


        public Rotate(Vector3 targetRotation, Vector3 startRot, GameObject target, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType, target) {
            rotEuler = targetRotation;
            startEuler = startRot;
            useCurrent = false;
        }

        public Rotate(Vector3 targetRotation, GameObject target, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType, target) {
            rotEuler = targetRotation;
            // Replaced in Start, since useCurrent is set.
            startEuler = target.transform.localEulerAngles;
            useCurrent = true;
        }

        public override void Start() {
            base.Start();
            if (useCurrent) {
                startEuler = target.transform.localEulerAngles;
            }
        }

        public override bool Execute(float dt) {
            target.transform.localRotation = Quaternion.Lerp(Quaternion.Euler(startEuler), Quaternion.Euler(rotEuler), PercentDone);
            return IsDone;
        }

        public override void Merge(Action other) {
            base.Merge(other);
            // other must be a Rotate, as the cast throws InvalidCastException for any other type;
            // the merged action then turns from the current rotation toward other's end.
            var otherRotate = (Rotate) other;
            startEuler = target.transform.localEulerAngles;
            rotEuler = otherRotate.rotEuler;
        }
    }
}
