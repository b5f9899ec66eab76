/*
 * Actions that drive gameplay objects and screen effects over a duration: a knockback velocity,
 * camera shake, screen waves, a damage vignette, material and shader values, trails, attack tells,
 * color callbacks and an enemy freeze. Each derives from Action, takes the shared duration, delay,
 * group, blocking and easing arguments, and follows one call order. Start may capture current
 * values or fire a one-shot effect, Execute runs on each tick and returns IsDone, and End or
 * Cancel restore or finish state. Most of them read PercentDone as the fraction for Lerp or
 * Easing.Interpolate. Some do their work once in Start or End and only wait in Execute.
 */
using System;
using TMPro;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;

namespace ActionSystem
{
    public class Knockback : TargetedAction
    {
        Vector3 dir;
        float force;
        float endForce = 0;
        Rigidbody rb;
        Player pRef;
        bool shouldMoveWhenDone;


        /// <summary>
        /// Start and end speed are the same value here, so the body is pushed at a constant speed.
        /// The overload below eases from knockbackForce toward endVelocity instead.
        /// </summary>
        public Knockback(GameObject targ, float knockbackForce, Vector3 direction, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear, bool resumeMovement = false) : base(dur, del, group, isBlocking, easeType, targ)
        {
            dir = direction;
            force = knockbackForce;
            endForce = force;
            rb = targ.GetComponent<Rigidbody>();
            pRef = targ.GetComponent<Player>();
            shouldMoveWhenDone = resumeMovement;
        }

        public Knockback(GameObject targ, float knockbackForce, float endVelocity, Vector3 direction, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear, bool resumeMovement = false) : base(dur, del, group, isBlocking, easeType, targ)
        {
            dir = direction;
            force = knockbackForce;
            endForce = endVelocity;
            rb = targ.GetComponent<Rigidbody>();
            pRef = targ.GetComponent<Player>();
            shouldMoveWhenDone = resumeMovement;
        }

        public override bool Execute(float dt)
        {
            // The direction is normalized, so only the eased force sets the speed: force 10 and
            // endForce 2 with direction (3,0,4) give a velocity of length 10 at the start and
            // length 2 at the end.
            if (rb != null)
                rb.velocity = dir.normalized * Easing.Interpolate(easing, PercentDone, force, endForce);

            return IsDone;
        }

        public override void End()
        {
            // Movement is handed back to the player only when resumeMovement was requested. The
            // null-conditional skips targets without a Player component.
            if (shouldMoveWhenDone) pRef?.LastMovementChange(true);
        }

        public override void Cancel()
        {
            base.Cancel();
            
            // When movement is not handed back to the player, the body is left moving at the end
            // speed. A target without a Rigidbody is skipped, as in Execute.
            if (pRef && shouldMoveWhenDone)
                pRef.LastMovementChange(false);
            else if (rb != null)
                rb.velocity = endForce * dir.normalized;
        }
    }

    public class CameraShake : Action
    {
        float intensity;
        float frequency;

        public CameraShake(float intensity, float frequency, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            this.intensity = intensity;
            this.frequency = frequency;
        }

        public override void Start()
        {
            base.Start();
            // The whole effect is handed to CameraEffects at once with the full duration, so
            // Execute only waits for the timer.
            CameraEffects.Instance.Cinecamerashake(duration, intensity, frequency);
        }

        public override bool Execute(float dt)
        {
            return IsDone;
        }

        public override void Cancel()
        {
            base.Cancel();
        }
    }

    public class ScreenWave : Action
    {
        Vector2 location;
        float size;
        float speed;

        public ScreenWave(Vector3 worldPosition, float size, float speed, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            // The viewport point is taken from Camera.main when the action is built, not when it
            // starts, so a camera that moves during the delay does not change the wave's origin.
            // Assigning it to a Vector2 drops the depth component.
            location = Camera.main.WorldToViewportPoint(worldPosition);
            this.size = size;
            this.speed = speed;
        }

        public override void Start()
        {
            base.Start();
            // Show and Hide bracket the effect, and UpdateWave is called on each tick between them
            // with the current progress.
            ScreenEffectController.Show(); //enable wave effects material.
        }

        public override bool Execute(float dt)
        {
            ScreenEffectController.UpdateWave(location, size, speed, PercentDone);
            return IsDone;
        }

        public override void End()
        {
            base.End();
            ScreenEffectController.Hide();
        }
    }

    public class DamageVignette : Action
    {
        float dvPower;
        float dvIntensity;

        public DamageVignette(float power, float intensity, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            this.dvPower = power;
            this.dvIntensity = intensity;
        }

        /// <summary>
        /// This overload passes the caller's AnimationCurve to the base with the AnimationCruve
        /// ease type instead of taking an ease type.
        /// </summary>
        public DamageVignette(float power, float intensity, float dur, AnimationCurve curve, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false) : base(dur, del, group, isBlocking, Easing.EaseType.AnimationCruve, curve)
        {
            this.dvPower = power;
            this.dvIntensity = intensity;
        }

        public override void Start()
        {
            base.Start();
        }

        public override bool Execute(float dt)
        {
            // Power stays fixed while intensity rises with progress, from 0 at the start to
            // dvIntensity at the end. End hides the vignette again.
            ScreenEffectController.ShowDamageVignette(dvPower, dvIntensity * PercentDone);
            return IsDone;
        }

        public override void End()
        {
            base.End();
            ScreenEffectController.HideDamageVignette();
        }
    }

    public class ShaderEase : Action
    {
        float shaderValueStart = 0f;
        float shaderValueEnd = 0f;

        Vector4 shaderVectorStart = Vector4.zero;
        Vector4 shaderVectorEnd = Vector4.zero;

        string shaderVariableName;

        /// <summary>
        /// Chooses which pair of start and end values Execute uses. Only the Vector4 constructor
        /// sets it, so the float pair is the default.
        /// </summary>
        bool useVector = false;
        Material refMat;

        public ShaderEase(float start, float stop, string varName, Material mat, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            shaderValueStart = start;
            shaderValueEnd = stop;
            shaderVariableName = varName;
            refMat = mat;
        }

        public ShaderEase(Vector4 start, Vector4 stop, string varName, Material mat, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            useVector = true;
            shaderVectorStart = start;
            shaderVectorEnd = stop;
            shaderVariableName = varName;
            refMat = mat;
        }

        public override bool Execute(float dt)
        {
            // Both Lerp calls clamp their fraction, and the material property is written by name
            // on every tick.
            if (useVector)
                refMat.SetVector(shaderVariableName, Vector4.Lerp(shaderVectorStart, shaderVectorEnd, PercentDone));
            else
                refMat.SetFloat(shaderVariableName, Mathf.Lerp(shaderValueStart, shaderValueEnd, PercentDone));
            return IsDone;
        }

    }
    public class ShiftColor : Action
    {
        Material targ;
        Color start = Color.clear;
        Color end;
        float startAlpha = 1f;
        /// <summary>
        /// A readonly field may still be assigned in the constructors, so each overload fixes the
        /// end alpha once and it never changes afterward.
        /// </summary>
        readonly float endAlpha = 1f;

        bool useCurrent = false;

        bool valid = true;

        public ShiftColor(Color startColor, Color endColor, Material targ, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            this.targ = targ;
            this.start = startColor;
            this.end = endColor;
            startAlpha = startColor.a;
            endAlpha = endColor.a;
            useCurrent = false;
        }

        public ShiftColor(Color newColor, Material targ, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            this.targ = targ;
            end = newColor;
            endAlpha = newColor.a;
            useCurrent = true;
            // The current tint is read here at construction, and Start reads it again because
            // useCurrent is set, so the later value is the one that is used.
            start = targ.GetVector("_Tint");
        }

        /// <summary>
        /// The start color and start alpha are left unset here and filled in by Start from the
        /// material's current _Tint and _Visibility.
        /// </summary>
        public ShiftColor(Color newColor, float colorAlpha, Material targ, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            this.targ = targ;
            end = newColor;
            endAlpha = colorAlpha;
            useCurrent = true;
        }

        public ShiftColor(Color startColor, Color endColor, float startAlpha, float endAlpha, Material targ, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            this.targ = targ;
            this.start = startColor;
            this.end = endColor;
            this.startAlpha = startAlpha;
            this.endAlpha = endAlpha;
            useCurrent = false;
        }

        public override void Start()
        {
            // A material without either property marks the action invalid. Execute then writes
            // nothing but still returns IsDone, so the action runs out its duration with no
            // effect.
            if (!targ.HasVector("_Tint") || !targ.HasFloat("_Visibility"))
            {
                valid = false;
                return;
            }
                

            if (useCurrent)
            {
                start = targ.GetVector("_Tint");
                startAlpha = targ.GetFloat("_Visibility");
            }
        }

        public override bool Execute(float dt)
        {
            if (valid) {
                targ.SetVector("_Tint", Color.Lerp(start, end, PercentDone));
                // Color uses a plain Lerp on PercentDone, while visibility goes through the
                // action's easing, so the two can move at different rates.
                targ.SetFloat("_Visibility", Easing.Interpolate(easing,PercentDone, startAlpha, endAlpha));
            }
            return IsDone;
        }

        
    }

    public class FreezeBody : TargetedAction
    {
        Rigidbody rb;
        public FreezeBody(GameObject target, float dur, float delay = 0f, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, delay, group, isBlock, easeType, target)
        {
            rb = target.GetComponent<Rigidbody>();
        }

        public override bool Execute(float dt)
        {
            rb.velocity = Vector3.zero;
            // Returning true reports the action done after its first Execute, so the velocity is
            // zeroed once rather than held for the duration.
            return true;
        }

    }
    public class TrailSet : Action
    {
        TrailRenderer targ;
        bool useCurrent = false;

        public TrailSet(TrailRenderer targ, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            this.targ = targ;
            useCurrent = false;
        }

        public override void Start()
        {
            base.Start();
        }

        public override bool Execute(float dt)
        {
            // The trail is switched on each tick while the action runs and switched off in End.
            targ.enabled = true;
            return IsDone;
        }

        public override void End()
        {
            base.End();
            targ.enabled = false;
        }

        public override void Cancel()
        {
            base.Cancel();
            float temp = targ.time;
            targ.time = 0;
            targ.time = temp;
        }
    }

    public class PlayAttackTell : Action
    {
        Enemy targ;
        bool useCurrent = false;

        public PlayAttackTell(Enemy targ, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            this.targ = targ;
            useCurrent = false;
        }

        public override void Start()
        {
            base.Start();
            // The tell is triggered once at Start, and Execute only waits out the duration.
            targ.PlayAttackTell();
        }

        public override bool Execute(float dt)
        {
            return IsDone;
        }

        public override void End()
        {
            base.End();
        }

        public override void Cancel()
        {
            base.Cancel();
        }
    }

    public class ChangeColor : Action
    {
        public delegate void ColorChangeCallback(Color newColor, float newAlpha);

        Color sColor;
        Color eColor;
        float sAlpha;
        float eAlpha;

        ColorChangeCallback myHandler;

        bool useCurrent = false;

        public ChangeColor(Color startColor, Color endColor, float startAlpha, float endAlpha, ColorChangeCallback handler, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            sColor = startColor;
            eColor = endColor;
            sAlpha = startAlpha;
            eAlpha = endAlpha;
            myHandler = handler;
            useCurrent = false;
        }

        public override void Start()
        {
            base.Start();
        }

        public override bool Execute(float dt)
        {
            // The handler receives the color from a plain Lerp and the alpha from the eased
            // interpolation on every tick, so the handler must not be null.
            myHandler.Invoke(Color.Lerp(sColor, eColor, PercentDone), Easing.Interpolate( easing, PercentDone, sAlpha, eAlpha));
            return IsDone;
        }

        public override void End()
        {
            base.End();
        }

        public override void Cancel()
        {
            base.Cancel();
            // A cancelled change still delivers the final color and alpha, so the receiver ends at
            // the target values.
            myHandler.Invoke(eColor, eAlpha);
        }
    }



    public class SetFreezeState : Action
    {
        Enemy target;
        bool newState;

        public SetFreezeState(Enemy target, bool state, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(dur, del, group, isBlocking, easeType)
        {
            this.target = target;
            this.newState = state;
        }

        public override void Start()
        {
            base.Start();
        }

        public override bool Execute(float dt)
        {
            return IsDone;
        }

        public override void Cancel()
        {
            base.Cancel();
        }

        public override void End()
        {
            // The freeze state is applied only in End, after the duration has run, not at the
            // start of the action.
            target.Freeze(newState);
            base.End();
        }
    }
}
