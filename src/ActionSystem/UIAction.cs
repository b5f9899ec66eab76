/*
 * Base class for actions that drive a RectTransform held in target. The four constructors cover
 * each pairing of easing source, either an EaseType or an AnimationCurve passed with
 * AnimationCruve, with target source, either a RectTransform or a GameObject.
 */
using UnityEngine;

namespace ActionSystem
{
    public abstract class UIAction : Action
    {
        public RectTransform target;

        public UIAction(float dur, float del, ActionGroup group, bool isBlocking, Easing.EaseType easeType, RectTransform targ)
            : base(dur, del, group, isBlocking, easeType)
        {
            target = targ;
        }

        public UIAction(float dur, float del, ActionGroup group, bool isBlocking, AnimationCurve crv, RectTransform targ)
            :
            base(dur, del, group, isBlocking, Easing.EaseType.AnimationCruve, crv)
        {
            target = targ;
        }
        public UIAction(float dur, float del, ActionGroup group, bool isBlocking, Easing.EaseType easeType, GameObject targ)
            : base(dur, del, group, isBlocking, easeType)
        {
            // GetComponent returns null when the GameObject has no RectTransform, so target is
            // then null.
            target = targ.GetComponent<RectTransform>();
        }

        public UIAction(float dur, float del, ActionGroup group, bool isBlocking, AnimationCurve crv, GameObject targ)
            :
            base(dur, del, group, isBlocking, Easing.EaseType.AnimationCruve, crv)
        {
            target = targ.GetComponent<RectTransform>();
        }
    }

}
