/*
 * Lerps a RectTransform's localPosition from a start position to a target position that are both
 * given at construction; nothing is read from the transform, so the first Execute places it at the
 * start point. The three constructors differ only in how the target is given and where the easing
 * comes from.
 */
using UnityEngine;

namespace ActionSystem
{
    public class UIMove : UIAction
    {
        //must be a local position and not global
        public Vector3 targetPosition;
        //must be a local position and not global
        public Vector3 startingPosition;

        public UIMove(Vector3 targetPos, Vector3 startPos, RectTransform target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
           : base(dur, delay, group, isBlock, easeType, target)
        {
            targetPosition = targetPos;
            startingPosition = startPos;
        }

        public UIMove(Vector3 targetPos, Vector3 startPos, RectTransform target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, AnimationCurve curve = null)
           : base(dur, delay, group, isBlock, curve, target)
        {
            targetPosition = targetPos;
            startingPosition = startPos;
        }

        public UIMove(Vector3 targetPos, Vector3 startPos, GameObject target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
             : base(dur, delay, group, isBlock, easeType, target)
        {
            targetPosition = targetPos;
            startingPosition = startPos;
        }

        public override bool Execute(float dt)
        {
            // Vector3.Lerp clamps its factor; for example, start (0,0,0), target (100,0,0) and
            // PercentDone 0.25 give (25,0,0).
            Vector3 currentPosition = Vector3.Lerp(startingPosition, targetPosition, PercentDone);

            // localPosition is measured relative to the parent, so the same values place the
            // element differently under a different parent.
            target.localPosition = currentPosition;

            return PercentDone >= 1.0f;
        }
    }
}
