/*
 * Raises AudioManager's death-playing count in Start and lowers it in End, so unlike the damage
 * count it is raised only once the action starts, not from construction.
 */
using UnityEngine;
using static Easing;

namespace ActionSystem {
    public class AudioDeathAction : Action {
        public AudioDeathAction(float duration, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false) :
            base(0, duration, group, isBlocking) {
        }

        public override void Start() {
            base.Start();
            AudioManager.Instance.AddDeathPlaying(1);
        }

        public override bool Execute(float dt) {
            return IsDone;
        }

        public override void End() {
            AudioManager.Instance.AddDeathPlaying(-1);
            base.End();
        }

    }
}
