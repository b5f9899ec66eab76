/*
 * Blends a TMP_Text's color from a start color given by the caller to an end color. The start
 * color is not read from the text, so the first Execute jumps straight to it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ActionSystem
{
    public class TextColorChange : TMPTextAction
    {
        public Color m_StartColor;
        public Color m_EndColor;

        public TextColorChange(Color startColor, Color targetColor, GameObject target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
           : base(dur, delay, group, isBlock, easeType, target)
        {
            m_StartColor = startColor;
            m_EndColor = targetColor;
        }

        public TextColorChange(Color startColor, Color targetColor, TMP_Text target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
           : base(dur, delay, group, isBlock, easeType, target)
        {
            m_StartColor = startColor;
            m_EndColor = targetColor;
        }

        public override bool Execute(float dt)
        {
            // Color.Lerp clamps its factor to 0..1; for example, black to white at PercentDone 0.5
            // gives (0.5, 0.5, 0.5, 1). The action finishes once PercentDone reaches 1.
            target.color = Color.Lerp(m_StartColor, m_EndColor, PercentDone);

            return PercentDone >= 1.0f;
        }
    }
}
