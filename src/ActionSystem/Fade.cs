/*
 * Fades the alpha of either a SpriteRenderer or a CanvasGroup; the constructor overload decides
 * which field is set and leaves the other null. Start reads the starting alpha when the action
 * begins rather than at construction, and Execute eases from it to the end alpha.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ActionSystem
{
    // Fades a sprite renderer or canvas group from its current alpha to the target alpha
    public class Fade : Action
    {
        SpriteRenderer sFade;
        CanvasGroup cFade;
        float m_startAlpha;
        float m_endAlpha;

        public Fade(float endAlpha, SpriteRenderer target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType ease = Easing.EaseType.Linear)
           : base(dur, delay, group, isBlock, ease)
        {
            sFade = target;
            cFade = null;
            m_endAlpha = endAlpha;
        }

        public Fade(float endAlpha, CanvasGroup target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType ease = Easing.EaseType.Linear)
           : base(dur, delay, group, isBlock, ease)
        {
            sFade = null;
            cFade = target;
            m_endAlpha = endAlpha;
        }

        public override void Start()
        {
            // A null CanvasGroup means the SpriteRenderer overload was used.
            if (cFade == null)
            {
                m_startAlpha = sFade.color.a;
            }
            else
            {
                m_startAlpha = cFade.alpha;
            }
        }

        public override bool Execute(float dt)
        {
            // The ease type is applied here to UnscaledPercentDone, while completion below is
            // judged by PercentDone.
            float alpha = Easing.Interpolate(easing, UnscaledPercentDone, m_startAlpha, m_endAlpha);
            if (cFade == null)
            {
                // Color is a struct, so a new Color keeping the old RGB is assigned and only alpha
                // changes.
                sFade.color = new Color(sFade.color.r, sFade.color.g, sFade.color.b, alpha);
            }
            else
            {
                cFade.alpha = alpha;
            }

            return PercentDone >= 1.0f;
        }
    }

}
