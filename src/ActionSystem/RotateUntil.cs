/*
 * Spins the target about its own y axis by rotPerSecond full turns per second of duration, then
 * snaps localRotation back to identity at End or Cancel, whatever angle it had before.
 */
using UnityEngine;
using static Easing;

namespace ActionSystem {
    public class RotateUntil : TargetedAction {
        private float rotPerSecond;
        private float degrees;

        public RotateUntil(float rotationsPerSecond, GameObject target, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType, target) {
            rotPerSecond = rotationsPerSecond;
        }

        public override void Start() {
            base.Start();
            // For example, 2 turns per second over 0.5 s gives 1 turn, 360°; Execute applies
            // degrees × dt / duration per frame, so the total only matches when the frame dts sum
            // to duration.
            float rotations = rotPerSecond * duration;
            degrees = rotations * 360;
        }

        public override bool Execute(float dt) {
            target.transform.Rotate(0, degrees * (dt / duration), 0);
            return IsDone;
        }
        public override void End() {
            base.End();
            target.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        public override void Cancel() {
            base.Cancel();
            target.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
    }
}
