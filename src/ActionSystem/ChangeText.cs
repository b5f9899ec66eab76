/*
 * Replaces the text of a TMP_Text, reached directly or through a GameObject that TMPTextAction
 * resolves with GetComponent.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ActionSystem
{
    public class ChangeText : TMPTextAction
    {
        string newText;

        public ChangeText(string text, GameObject target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
           : base(dur, delay, group, isBlock, easeType, target)
        {
            newText = text;
        }

        public ChangeText(string text, TMP_Text target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
           : base(dur, delay, group, isBlock, easeType, target)
        {
            newText = text;
        }

        public override bool Execute(float dt)
        {
            // The text is assigned on every Execute, and completion waits for PercentDone to reach
            // 1, so the action lasts its full duration.
            target.text = newText;
            return PercentDone >= 1.0f;
        }
    }
}
