/*
 * Base class for actions that change a TMP_Text, which it stores in target either as passed or
 * found with GetComponent on a GameObject. If the GameObject has no TMP_Text component, target is
 * null.
 */
using TMPro;
using UnityEngine;

namespace ActionSystem
{
    public abstract class TMPTextAction : Action
    {
        public TMP_Text target;

        public TMPTextAction(float dur, float del, ActionGroup group, bool isBlocking, Easing.EaseType easeType, GameObject targ)
            : base(dur, del, group, isBlocking, easeType)
        {
            target = targ.GetComponent<TMP_Text>();
        }

        public TMPTextAction(float dur, float del, ActionGroup group, bool isBlocking, Easing.EaseType easeType, TMP_Text targ)
           : base(dur, del, group, isBlocking, easeType)
        {
            target = targ;
        }
    }

}
