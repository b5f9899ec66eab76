/*
 * Switches a component on (enabled) or a GameObject on (SetActive) at Start and off again at End
 * or Cancel. The constructor used decides which of targ and altTarg is set; the other stays null,
 * so the Unity bool tests pick the right branch.
 */
using UnityEngine;
using static Easing;

namespace ActionSystem {
    public class EnableFor : Action {
        MonoBehaviour targ;
        GameObject altTarg;

        public EnableFor(MonoBehaviour target, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType) {
            targ = target;
        }

        public EnableFor(GameObject target, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType) {
            altTarg = target;
        }

        public override void Start() {
            base.Start();
            // Unity's bool conversion treats a destroyed component as false, so such a target
            // falls through to altTarg, which is only set in the GameObject form.
            if (targ) targ.enabled = true;
            else if (altTarg) altTarg.SetActive(true);
        }

        public override bool Execute(float dt) {
            return IsDone;
        }

        /// <summary>
        /// base.End runs first, then the switch-off; a target destroyed in the meantime fails the
        /// bool test and is skipped.
        /// </summary>
        public override void End() {
            base.End();
            if (targ) targ.enabled = false;
            else if (altTarg) altTarg.SetActive(false);
        }

        public override void Cancel() {
            base.Cancel();
            if (targ) {
                targ.enabled = false;
            } else {
                if (altTarg) altTarg.SetActive(false);
            }
        }
    }
}
