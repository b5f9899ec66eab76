using UnityEngine;

namespace ActionSystem
{
    /// <summary>
    /// Like UIShake, but the shake grows from nothing to full amplitude over the duration.
    /// </summary>
    public class UIShakeRamp : UIAction
    {
        public Vector3 basePosition;

        public float shakeAmp;

        public UIShakeRamp(float amplitude, RectTransform target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
           : base(dur, delay, group, isBlock, easeType, target)
        {
            basePosition = target.localPosition;
            shakeAmp = amplitude;
        }

        /// <summary>
        /// The base position is captured in the constructor, so the element should be at rest when
        /// this is built. Amplitude 10 at 30% done gives offsets within ±3.
        /// </summary>
        public override bool Execute(float dt)
        {
            //Lerps the shake value based on where it is in it's timer. See the uiShake shake value for more details
            var shakeValue = Mathf.Lerp(0, shakeAmp, PercentDone);

            //Gets random x and y positions based on distance from base/center position
            float xPos = UnityEngine.Random.Range(-shakeValue, shakeValue);
            float yPos = UnityEngine.Random.Range(-shakeValue, shakeValue);


            Vector3 currentPosition = basePosition + new Vector3(xPos, yPos, 0);

            target.localPosition = currentPosition;

            return PercentDone >= 1.0f;
        }
    }
}
