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
            // Counted at construction, so the count is up while the delay runs.
            AudioManager.Instance.AddAttacksPlaying(1);
        }

        public override void Start() { 
            base.Start();
        }

        public override bool Execute(float dt)
        {
            return IsDone;
        }

        public override void End()
        {
            // The decrement pairs with the increment in the constructor. An action that never
            // reaches End leaves the count raised.
            AudioManager.Instance.AddAttacksPlaying(-1);
            base.End();
        }

    }
}
