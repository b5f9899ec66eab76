/*
 * Moves a GameObject's world position from a start point to a target point over the action's
 * duration. The constructors differ in how the two points are found: fixed vectors, the object's
 * own position at Start, an offset along a direction, or another GameObject's position. They set
 * flags that Start resolves once, after which Execute lerps every frame, with an optional per-axis
 * filter. ActionExposer reaches CreateAction, which uses reflection to choose a constructor from
 * an object array, and the static tables describe those signatures for display.
 */
using System;
using UnityEngine;

namespace ActionSystem
{
    public class Move : TargetedAction
    {
        public Vector3 targetPosition;
        public Vector3 startingPosition;

        Vector3 filter;
        bool useCurrentPos;
        bool moveInDir;
        bool isFiltering;
        GameObject targetGameObject = null;

        /// <summary>
        /// Each row lists the leading parameter types of one constructor, in the same row order as
        /// ParamNames. The seven rows cover every constructor except the AnimationCurve one.
        /// Because this is an expression-bodied property, each access builds a new array.
        /// </summary>
        public static Type[][] AdditionalParams => new Type[][]
        {
            new Type[] { typeof(Vector3), typeof(GameObject) },

            new Type[] { typeof(Vector3), typeof(Vector3), typeof(GameObject) },

            new Type[] { typeof(GameObject), typeof(GameObject) },

            new Type[] { typeof(Vector3), typeof(float), typeof( GameObject) },

            new Type[] { typeof(Vector3), typeof(GameObject), typeof(Vector3) },

            new Type[] { typeof(Vector3), typeof(Vector3), typeof(Vector3), typeof(GameObject) },

            new Type[] { typeof(Vector3), typeof(float), typeof(Vector3), typeof(GameObject) },

        };

        /// <summary>
        /// Labels that match AdditionalParams row by row and position by position;
        /// ActionExposer.ParamNames reads one row from here.
        /// </summary>
        public static string[][] ParamNames => new string[][]
        {
            new string[]{ "Target Position", "Target Object" },

            new string[]{ "Target Position", "Start Position", "Target Object"},

            new string[]{ "Target Object Position", "Target Object" },

            new string[]{"Target Direction", "Distance", "Target Object" },

            new string[]{ "Target Position", "Target Object", "Filter" },

            new string[]{ "Target Position", "Start Position", "Filter", "Target Object"},

            new string[]{"Target Direction", "Distance", "Filter", "Target Object" }
        };

        /// <summary>
        /// Seven entries, the same count as the rows of the two tables above.
        /// </summary>
        public static string[] ConstructorNames => new string[]
        {
            "Current Pos",
            "Target and Start",
            "Direction",
            "Velocity",
            "Filtered Current Position",
            "Filtered Target and Start",
            "Filtered Velocity"
        };

        /// <summary>
        /// Only the array length is checked: 5 entries (ActionExposer.AdditionalParameterIndex)
        /// gives -1 and any other length gives 0.
        /// </summary>
        public static int CompareSignature(object[] parameters)
        {
            if (parameters.Length == ActionExposer.AdditionalParameterIndex)
                return -1;
            else
                return 0;
        }

        public static Action CreateAction(object[] parameters)
        {
            // Activator chooses the public constructor whose parameters match the runtime types of
            // the array elements. When no constructor matches, it throws instead of returning
            // null.
            object o = System.Activator.CreateInstance(typeof(Move), parameters);

            if (o is null)
            {
                throw new System.Exception("Parameters for the given class were invalid");
            }

            return o as Action;
        }

        //Target to a certain vector location and use the current location of target as start
        public Move(Vector3 targetPos, GameObject target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
           : base(dur, delay, group, isBlock, easeType, target)
        {
            // startingPosition is left unset here; Start fills it from the target's position.
            useCurrentPos = true;
            moveInDir = false;
            targetPosition = targetPos;
            this.target = target;
        }


        //Target and starting a certain vector locations
        public Move(Vector3 targetPos, Vector3 startPos, GameObject target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
          : base(dur, delay, group, isBlock, easeType, target)

        {
            targetPosition = targetPos;
            this.target = target;
            startingPosition = startPos;
            useCurrentPos = false;
            moveInDir = false;
        }

        //Target and starting a certain vector locations
        public Move(Vector3 targetPos, Vector3 startPos, GameObject target, float dur, AnimationCurve crv, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false)
          : base(dur, delay, group, isBlock, crv, target)
        {
            // Unlike the other overloads, easing comes from crv through TargetedAction, and delay
            // comes after the curve in the parameter list.
            targetPosition = targetPos;
            this.target = target;
            startingPosition = startPos;
            useCurrentPos = false;
            moveInDir = false;
        }


        //Target to a certain vector location and use the current location of target as start
        public Move(GameObject targetObject, GameObject target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
           : base(dur, delay, group, isBlock, easeType, target)
        {
            useCurrentPos = true;
            moveInDir = false;
            targetGameObject = targetObject;
            // This value is only provisional: Start overwrites it with targetObject's position at
            // the moment the action begins. Later movement of targetObject is not followed during
            // Execute.
            targetPosition = targetObject.transform.position;
            this.target = target;
        }

        //Target in a certain direction for a certain distance
        public Move(Vector3 direction, float distance, GameObject target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
           : base(dur, delay, group, isBlock, easeType, target)
        {
            // Only an offset is stored here, and Start adds the start position to it. For example,
            // direction (1,0,0) and distance 3 with the target at (2,1,0) at Start gives
            // targetPosition (5,1,0). A direction longer than 1 scales the distance.
            targetPosition = direction * distance;
            this.target = target;
            useCurrentPos = true;
            moveInDir = true;
        }

        //Target in a direction at a velocity and also apply a filter as a vector each axis you wish to filter should be a 0 in that axis. 
        public Move(Vector3 direction, float distance, Vector3 filter, GameObject target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
           : base(dur, delay, group, isBlock, easeType, target)
        {
            targetPosition = direction * distance;
            this.target = target;
            // Each filter component is used as the blend factor in Execute: 0 keeps that axis at
            // the object's current position and 1 follows the lerped path.
            this.filter = filter;
            useCurrentPos = true;
            moveInDir = true;
            isFiltering = true;
        }


        //Target and starting a certain vector locations
        public Move(Vector3 targetPos, Vector3 startPos, Vector3 filter, GameObject target, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
          : base(dur, delay, group, isBlock, easeType, target)

        {
            targetPosition = targetPos;
            this.target = target;
            startingPosition = startPos;
            this.filter = filter;
            useCurrentPos = false;
            moveInDir = false;
            isFiltering = true;
        }

        //Target to a certain vector location and use the current location of target as start
        public Move(Vector3 targetPos, GameObject target, Vector3 filter, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
           : base(dur, delay, group, isBlock, easeType, target)
        {
            // Note the argument order (targetPos, target, filter), which differs from the
            // direction overload, where filter comes before target.
            useCurrentPos = true;
            moveInDir = false;
            isFiltering = true;
            targetPosition = targetPos;
            this.target = target;
            this.filter = filter;
        }

        //Target to a certain vector location and use the current location of target as start
        public Move(GameObject targetObject, GameObject target, Vector3 filter, float dur, float delay = 0.0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear)
          : base(dur, delay, group, isBlock, easeType, target)
        {
            useCurrentPos = true;
            moveInDir = false;
            isFiltering = true;
            // targetPosition stays zero until Start copies it from targetObject.
            targetGameObject = targetObject;
            this.target = target;
            this.filter = filter;
        }

        /// <summary>
        /// The order of steps matters: the start position is captured first, then the direction
        /// offset is added to it, and last an object target replaces the end point.
        /// </summary>
        public override void Start()
        {
            base.Start();
            if (useCurrentPos)
            {
                startingPosition = target.transform.position;
            }

            if (moveInDir)
            {
                targetPosition += startingPosition;
            }

            // Unity's bool conversion is false both for a null GameObject and for a destroyed one;
            // in either case the stored targetPosition is kept.
            if (targetGameObject)
            {
                targetPosition = targetGameObject.transform.position;
            }
        }

        public override bool Execute(float dt)
        {
            if (isFiltering)
            {
                // This is the unfiltered point along the path; the filter below blends each axis
                // between it and where the object is now.
                Vector3 currentPosition = Vector3.Lerp(startingPosition, targetPosition, PercentDone);

                // With filter (1,0,1), x and z follow the path while y stays wherever the object
                // already is, so other code can still move it on that axis.
                Vector3 filteredPosition = new Vector3
                {
                    x = Easing.Interpolate(Easing.EaseType.Linear, filter.x, target.transform.position.x, currentPosition.x),
                    y = Easing.Interpolate(Easing.EaseType.Linear, filter.y, target.transform.position.y, currentPosition.y),
                    z = Easing.Interpolate(Easing.EaseType.Linear, filter.z, target.transform.position.z, currentPosition.z)
                };

                target.transform.position = filteredPosition;
            }
            else
            {
                // Vector3.Lerp clamps PercentDone to 0..1, so the object stops exactly at
                // targetPosition.
                target.transform.position = Vector3.Lerp(startingPosition, targetPosition, PercentDone);
            }

            // Completion uses IsDone here, not the PercentDone >= 1 test used by the other
            // actions.
            return IsDone;
        }

        public override void Reverse()
        {
            base.Reverse();

            // Swapping the two endpoints after base.Reverse makes later Execute calls lerp from
            // the old target back to the old start.
            Vector3 temp = startingPosition;
            startingPosition = targetPosition;
            targetPosition = temp;
        }
    }
}
