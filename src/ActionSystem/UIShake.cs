/*
 * Jitters a RectTransform around a base local position, choosing a new random x and y offset
 * within plus or minus the amplitude on every Execute, while z stays at the base value.
 */
using UnityEngine;

namespace ActionSystem
{
    public class UIShake : UIAction
    {

        public Vector3 basePosition;

        public float shakeAmp;

        public UIShake(float amplitude, RectTransform target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
           : base(dur, delay, group, isBlock, easeType, target)
        {
            // The base position is taken at construction, not when the action starts, so any move
            // made in between is replaced by the shake around the older point.
            basePosition = target.localPosition;
            shakeAmp = amplitude;
        }

        public override bool Execute(float dt)
        {
            //Gets random x and y positions based on distance from base/center position
            float xPos = UnityEngine.Random.Range(-shakeAmp, shakeAmp);
            // The x and y offsets are drawn separately, so the shake fills a square of side twice
            // the amplitude rather than a circle.
            float yPos = UnityEngine.Random.Range(-shakeAmp, shakeAmp);

            Vector3 currentPosition = basePosition + new Vector3(xPos, yPos, 0);

            target.localPosition = currentPosition;

            return PercentDone >= 1.0f;
        }
    }
}
