using UnityEngine;

namespace ActionSystem
{
    /// <summary>
    /// Base of every timed action. An ActionList waits out StartTime, calls Start, then Execute each
    /// tick until it returns true, then End. Cancel replaces End when the action is cleared early.
    /// </summary>
    public abstract class Action
    {
        protected float duration;
        protected Easing.EaseType easing;
        AnimationCurve curve;

        float timeWaited;
        float timeElapsed;
        bool started;

        // Set by the list: removed (finished or cleared) and merged-in actions that skip the queue.
        internal bool Removed;
        internal bool Additive;

        protected Action(float duration, float delay, ActionGroup group, bool isBlocking, Easing.EaseType easing = Easing.EaseType.Linear, AnimationCurve curve = null)
        {
            this.duration = duration;
            StartTime = delay;
            Group = group;
            IsBlocking = isBlocking;
            this.easing = easing;
            this.curve = curve;
        }

        public ActionGroup Group { get; }
        public bool IsBlocking { get; }

        /// <summary>
        /// The delay in seconds of list time. It can be changed until the action starts.
        /// </summary>
        public float StartTime { get; set; }

        /// <summary>
        /// Seconds run since Start in the dt given to the list, without its TimeScalar.
        /// </summary>
        public float UnscaledTimeElapsed { get; private set; }

        /// <summary>
        /// Scaled time has reached the duration. A duration of zero or less is done at once.
        /// </summary>
        public bool IsDone => timeElapsed >= duration;

        /// <summary>
        /// Progress 0..1 through the ease, or through the curve for AnimationCruve. Eases such as
        /// EaseOutBack may leave 0..1 on the way.
        /// </summary>
        public float PercentDone
        {
            get
            {
                float p = Progress(timeElapsed);
                if (easing == Easing.EaseType.AnimationCruve && curve != null)
                {
                    return Easing.Interpolate(curve, p);
                }
                return Easing.Interpolate(easing, p);
            }
        }

        /// <summary>
        /// Plain progress 0..1 over unscaled time, not eased.
        /// </summary>
        public float UnscaledPercentDone => Progress(UnscaledTimeElapsed);

        float Progress(float time)
        {
            return duration > 0 ? Mathf.Clamp01(time / duration) : 1f;
        }

        public virtual void Start() { }

        /// <summary>
        /// Called every tick once started, with the scaled dt. Returns true when finished.
        /// </summary>
        public abstract bool Execute(float dt);

        public virtual void End() { }

        public virtual void Cancel() { }

        /// <summary>
        /// Restarts the timing. Subclasses take what they need from the other action.
        /// </summary>
        public virtual void Merge(Action other)
        {
            timeElapsed = 0;
            UnscaledTimeElapsed = 0;
        }

        /// <summary>
        /// Mirrors the elapsed time, so with swapped ends the action plays back from where it is.
        /// </summary>
        public virtual void Reverse()
        {
            timeElapsed = Mathf.Max(0, duration - timeElapsed);
            UnscaledTimeElapsed = Mathf.Max(0, duration - UnscaledTimeElapsed);
        }

        /// <summary>
        /// One tick from the list: counts the delay down, starts on the tick it runs out and
        /// executes on that same tick. Returns true when Execute reports it finished.
        /// </summary>
        internal bool Tick(float dt, float scalar)
        {
            float step = dt * scalar;
            if (!started)
            {
                timeWaited += step;
                if (timeWaited < StartTime)
                {
                    return false;
                }
                // Only the part of this tick past the delay counts as run time.
                step = timeWaited - StartTime;
                if (scalar > 0)
                {
                    dt = step / scalar;
                }
                started = true;
                Start();
                if (Removed)
                {
                    return false;
                }
            }
            timeElapsed += step;
            UnscaledTimeElapsed += dt;
            return Execute(step) && !Removed;
        }
    }
}
