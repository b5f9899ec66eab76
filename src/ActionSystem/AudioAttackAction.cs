using UnityEngine;
using static Easing;

namespace ActionSystem
{
    /// <summary>
    /// Adds one to the attack-sound count for its lifetime. With zero duration, that lifetime is
    /// the delay.
    /// </summary>
    public class AudioAttackAction : Action
    {
        public AudioAttackAction(float duration, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false) :
            base(0, duration, group, isBlocking)
        {
        }

        public override void Start() { 
            base.Start();
            AudioManager.Instance.AddAttacksPlaying(1);
        }

        public override bool Execute(float dt)
        {
            return IsDone;
        }

        public override void End()
        {
            // The decrement pairs with the increment in Start. An action that starts but never
            // reaches End leaves the count raised.
            AudioManager.Instance.AddAttacksPlaying(-1);
            base.End();
        }

    }
}
