/*
 * Sets an Image's sprite on every Execute, then reports done once PercentDone reaches 1, so the
 * action still takes its full duration.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ActionSystem
{
    public class ChangeImage : Action
    {
        private Sprite SpriteObj;
        private Image parentImage;

        public ChangeImage(Sprite sprite, Image target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
           : base(dur, delay, group, isBlock, easeType)
        {
            SpriteObj = sprite;
            parentImage = target;
        }

        public override bool Execute(float dt)
        {
            parentImage.sprite = SpriteObj;
            return PercentDone >= 1.0f;
        }
    }
}
