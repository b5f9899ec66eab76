using UnityEngine;

namespace ActionSystem
{
    /// <summary>
    /// Like UIShake, but the shake dies down from full amplitude to nothing, then snaps back to the
    /// base position.
    /// </summary>
    public class UIShakeDamp : UIAction
    {
        public Vector3 basePosition;

        public float shakeAmp;

        public UIShakeDamp(float amplitude, RectTransform target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
           : base(dur, delay, group, isBlock, easeType, target)
        {
            basePosition = target.localPosition;
            shakeAmp = amplitude;
        }

        /// <summary>
        /// Amplitude 10 at 30% done gives offsets within ±7.
        /// </summary>
        public override bool Execute(float dt)
        {

            //Lerps the shake value based on where it is in it's timer. See the uiShake shake value for more details
            var shakeValue = Mathf.Lerp(0, shakeAmp, 1 - PercentDone);

            //Gets random x and y positions based on distance from base/center position
            float xPos = UnityEngine.Random.Range(-shakeValue, shakeValue);
            float yPos = UnityEngine.Random.Range(-shakeValue, shakeValue);

            Vector3 currentPosition = basePosition + new Vector3(xPos, yPos, 0);

            target.localPosition = currentPosition;

            // Snap back on the last tick so no random offset is left behind.
            if (PercentDone >= 1.0f)
            {
                target.localPosition = basePosition;
            }

            return PercentDone >= 1.0f;
        }
    }
}
