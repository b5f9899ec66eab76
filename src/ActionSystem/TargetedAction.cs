/*
 * Base class for actions that work on a GameObject held in target. The second constructor passes
 * an AnimationCurve to Action together with the AnimationCruve ease type, in place of a chosen
 * EaseType.
 */
using UnityEngine;

namespace ActionSystem
{
    public abstract class TargetedAction : Action
    {
        public GameObject target;

        public TargetedAction(float dur, float del, ActionGroup group, bool isBlocking, Easing.EaseType easeType, GameObject targ)
            : base(dur, del, group, isBlocking, easeType)
        {
            target = targ;
        }

        public TargetedAction(float dur, float del, ActionGroup group, bool isBlocking, AnimationCurve crv, GameObject targ)
            :
            base(dur, del, group, isBlocking, Easing.EaseType.AnimationCruve, crv)
        {
            target = targ;
        }
    }

}
