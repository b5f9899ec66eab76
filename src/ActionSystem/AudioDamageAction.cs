/*
 * Keeps AudioManager's damage-playing count raised by one from construction until End. The given
 * duration reaches the base in the second slot, where AudioFadeAction passes its delay, with zero
 * in the first.
 */
using UnityEngine;
using static Easing;


namespace ActionSystem
{
    public class AudioDamageAction : Action
    {
        public AudioDamageAction(float duration, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false) :
            base(0, duration, group, isBlocking)
        {
            AudioManager.Instance.AddDamagePlaying(1);
        }

        public override void Start()
        {
            base.Start();
        }

        public override bool Execute(float dt)
        {
            return IsDone;
        }

        public override void End()
        {
            AudioManager.Instance.AddDamagePlaying(-1);
            base.End();
        }

    }
}
