/*
 * Waits out its duration, then destroys the target GameObject in End; Unity defers the actual
 * removal until after the current update, so the object lasts the rest of that frame.
 */
using UnityEngine;
using static Easing;

namespace ActionSystem {
    public class Kill : TargetedAction {
        public Kill(GameObject target, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType, target) {

        }

        public override void Start() {
            base.Start();

        }

        public override bool Execute(float dt) {
            return IsDone;
        }

        public override void End() {
            base.End();
            GameObject.Destroy(target);
        }
    }
}
