/*
 * Lerps a RectTransform's localScale from a start scale to a target scale given by the caller, and
 * ends once PercentDone reaches 1.
 */
using UnityEngine;

namespace ActionSystem
{
    public class UIScale : UIAction
    {

        public Vector3 targetingScale;
        public Vector3 startingScale;


        public UIScale(Vector3 targetScale, Vector3 startScale, RectTransform target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
           : base(dur, delay, group, isBlock, easeType, target)
        {
            targetingScale = targetScale;
            startingScale = startScale;
        }

        public UIScale(Vector3 targetScale, Vector3 startScale, GameObject target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
           : base(dur, delay, group, isBlock, easeType, target)
        {
            targetingScale = targetScale;
            startingScale = startScale;
        }

        public override bool Execute(float dt)
        {
            // For example, start (1,1,1), target (2,2,2) and PercentDone 0.5 give (1.5,1.5,1.5);
            // the factor is clamped, so the scale never passes the target.
            Vector3 currentScale = Vector3.Lerp(startingScale, targetingScale, PercentDone);

            target.localScale = currentScale;

            return PercentDone >= 1.0f;
        }
    }
}
