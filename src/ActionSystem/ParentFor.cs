/*
 * Puts the target under parent at Start and hands it back at End to whatever parent it had at that
 * Start, which may be none. Assigning transform.parent keeps the world position, so the target
 * does not jump on either switch.
 */
using UnityEngine;
using static Easing;

namespace ActionSystem {
    public class ParentFor : TargetedAction {
        GameObject parent;
        Transform originalParent;

        Vector3 offset;

        public ParentFor(GameObject parent, GameObject target, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType, target) {
            this.parent = parent;
        }

        public override void Start() {
            base.Start();
            originalParent = target.transform.parent;

            target.transform.parent = parent.transform;
        }

        public override bool Execute(float dt) {
            return IsDone;
        }

        public override void End() {
            base.End();
            target.transform.parent = originalParent;
        }
    }
}
