/*
 * Does no work: the duration goes in the base's delay slot and Execute returns true on its first
 * call.
 */
using UnityEngine;

namespace ActionSystem {
    public class Delay : Action {
        public Delay(float duration, ActionGroup group, bool isBlocking) : 
            base(0, duration, group, isBlocking) {

        }

        public override bool Execute(float dt) {
            return true;
        }
    }
}
