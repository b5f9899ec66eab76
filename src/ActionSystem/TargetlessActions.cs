/*
 * UI-facing actions that ease an Image's color, size and fill amount and type out TextMeshPro text
 * over the action's duration. The Image actions take either an explicit start value or only an end
 * value. With only an end value they set useCurrent, and Start captures the image's live value, so
 * the ease begins from whatever state the image has when the action starts. Each Execute writes
 * the interpolated value for the current PercentDone and returns IsDone.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ActionSystem
{
    public class ShiftImage : Action
    {
        Image targ;
        Color start;
        Color end;

        bool useCurrent = false;

        public ShiftImage(Color startColor, Color endColor, Image targ, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            this.targ = targ;
            this.start = startColor;
            this.end = endColor;
            useCurrent = false;
        }

        public ShiftImage(Color newColor, Image targ, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            this.targ = targ;
            end = newColor;
            useCurrent = true;

        }

        public override void Start()
        {
            base.Start();
            // With only an end color given, the start is taken from the image when the action
            // starts rather than when it is built.
            if (useCurrent)
            {
                start = targ.color;
            }
        }

        public override bool Execute(float dt)
        {
            targ.color = Color.Lerp(start, end, PercentDone);
            return IsDone;
        }
    }

    public class ScaleImage : Action
    {
        Image reference;
        Vector2 startSize;
        Vector2 endSize;

        bool useCurrent = false;

        public ScaleImage(Vector2 start, Vector2 end, Image targ, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            reference = targ;
            startSize = start;
            endSize = end;
            useCurrent = false;
        }

        public ScaleImage(Vector2 end, Image targ, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            reference = targ;
            endSize = end;
            useCurrent = true;
        }

        public override void Start()
        {
            base.Start();
            if (useCurrent)
            {
                // sizeDelta is the RectTransform's size relative to its anchors, so this eases
                // that size rather than a scale factor.
                startSize = reference.rectTransform.sizeDelta;
            }
        }

        public override bool Execute(float dt)
        {
            reference.rectTransform.sizeDelta = Vector2.Lerp(startSize, endSize, PercentDone);
            return IsDone;
        }




    }

    public class FillImage : Action
    {
        Image reference;
        float startFill;
        float endFill;

        bool useCurrent = false;

        public FillImage(float start, float end, Image targ, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            reference = targ;
            startFill = start;
            endFill = end;
            useCurrent = false;
        }

        public FillImage(float end, Image targ, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            reference = targ;
            endFill = end;
            useCurrent = true;
        }

        public override void Start()
        {
            base.Start();
            if (useCurrent)
            {
                startFill = reference.fillAmount;
            }
        }

        public override bool Execute(float dt)
        {
            // Unlike the color and size actions, the fill goes through the action's easing rather
            // than a plain Lerp.
            reference.fillAmount = Easing.Interpolate(easing, PercentDone, startFill, endFill);
            return IsDone;
        }
    }

    public class StepText : Action
    {
        TextMeshProUGUI textMesh;
        string goalText;

        public StepText(TextMeshProUGUI target, string text, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            textMesh = target;
            goalText = text;
        }

        public override void Start()
        {
            base.Start();
        }

        public override bool Execute(float dt)
        {
            // This relies on PercentDone staying between 0 and 1, since a larger index would run
            // past the string's length. Mathf.RoundToInt rounds halves to even, so "Hello" at 0.5
            // gives round(2.5) = 2 and shows "He".
            int index = Mathf.RoundToInt(goalText.Length * PercentDone);
            textMesh.text = goalText.Substring(0, index);
            return IsDone;
        }

        public override void End()
        {
            base.End();
            // End writes the full text, so the string is complete even if the last tick rounded
            // down.
            textMesh.text = goalText;
        }
    }
}
