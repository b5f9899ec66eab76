/*
 * Moves the target's local position from a start to an end by PercentDone. Three flags set by the
 * constructors choose the mode: useCurrentPos takes the start from the current local position at
 * Start, moveInDir treats targetPosition as an offset added to that start, and isFiltering weights
 * each axis by the filter vector. The six constructors are combinations of these flags, and
 * Reverse swaps the two ends.
 */
using UnityEngine;
using static Easing;

namespace ActionSystem {
    public class LocalMove : TargetedAction {
        public Vector3 targetPosition;
        public Vector3 startingPosition;

        /// <summary>
        /// Per-axis weights read only when isFiltering is set; constructors without a filter leave
        /// it at zero.
        /// </summary>
        Vector3 filter;
        bool useCurrentPos = true;
        bool moveInDir = false;
        bool isFiltering = false;

        public LocalMove(Vector3 targetPos, GameObject target, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType, target) {
            targetPosition = targetPos;
            this.target = target;
        }

        public LocalMove(Vector3 targetPos, Vector3 startPos, GameObject target, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType, target) {
            targetPosition = targetPos;
            this.target = target;
            startingPosition = startPos;
            useCurrentPos = false;
            moveInDir = false;
        }

        /// <summary>
        /// Relative move: targetPosition holds only the offset until Start adds the start to it.
        /// For example, direction (0, 0, 1), distance 2 and a local position of (1, 0, 0) at Start
        /// give an end of (1, 0, 2).
        /// </summary>
        public LocalMove(Vector3 direction, float distance, GameObject target, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType, target) {
            targetPosition = direction * distance;
            this.target = target;
            useCurrentPos = true;
            moveInDir = true;
        }

        public LocalMove(Vector3 direction, float distance, Vector3 filter, GameObject target, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType, target) {
            targetPosition = direction * distance;
            this.target = target;
            this.filter = filter;
            useCurrentPos = true;
            moveInDir = true;
            isFiltering = true;
        }

        public LocalMove(Vector3 targetPos, Vector3 startPos, Vector3 filter, GameObject target, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType, target) {
            targetPosition = targetPos;
            this.target = target;
            startingPosition = startPos;
            this.filter = filter;
            useCurrentPos = false;
            moveInDir = false;
            isFiltering = true;
        }

        /// <summary>
        /// The filter comes after the target because (Vector3, Vector3, GameObject, float) is
        /// already the explicit-start form; here the start is the current position.
        /// </summary>
        public LocalMove(Vector3 targetPos, GameObject target, Vector3 filter, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType, target) {
            targetPosition = targetPos;
            this.target = target;
            this.filter = filter;
            useCurrentPos = true;
            moveInDir = false;
            isFiltering = true;
        }

        public override void Start() {
            base.Start();
            if (useCurrentPos) {
                startingPosition = target.transform.localPosition;
            }
            if (moveInDir) {
                targetPosition += startingPosition;
            }
        }

        public override bool Execute(float dt) {
            if (isFiltering) {
                // On the filtered path, each axis goes through Interpolate with the filter
                // component, the target's current local coordinate and the lerped local value.
                Vector3 lerpValue = Vector3.Lerp(startingPosition, targetPosition, PercentDone);
                // The filter component sits in Interpolate's progress slot, the one
                // AudioFadeAction fills with its percent done, so it weighs the current coordinate
                // against the lerped one: with linear easing a filter of (1, 0, 1) moves x and z
                // and leaves y. As the current coordinate changes each frame, a weight such as 0.5
                // closes half the remaining gap per frame and trails the lerped path.
                Vector3 pos = new Vector3 {
                    x = Interpolate(EaseType.Linear, filter.x, target.transform.localPosition.x, lerpValue.x),
                    y = Interpolate(EaseType.Linear, filter.y, target.transform.localPosition.y, lerpValue.y),
                    z = Interpolate(EaseType.Linear, filter.z, target.transform.localPosition.z, lerpValue.z)

                };
                target.transform.localPosition = pos;
            } else {
                target.transform.localPosition = Vector3.Lerp(startingPosition, targetPosition, PercentDone);
            }
            return IsDone;
        }

        /// <summary>
        /// The swap takes effect on the next Execute; if Start runs after Reverse with
        /// useCurrentPos set, the current position replaces the swapped start.
        /// </summary>
        public override void Reverse() {
            base.Reverse();

            Vector3 temp = startingPosition;
            startingPosition = targetPosition;
            targetPosition = temp;
        }
    }
}
