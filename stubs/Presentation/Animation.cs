// Stand-in for UnityEngine.Animator (AnimationModule) and ParticleSystem (ParticleSystemModule): state kept, nothing drawn.
using System;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [SerializeField] private float m_Speed = 1f;

        // Raised on every SetTrigger of any animator, so the host can play the clip's events.
        internal static event Action<Animator, string> TriggerSet;

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public void SetTrigger(string name)
        {
            TriggerSet?.Invoke(this, name);
        }
    }

    public class ParticleSystem : Component
    {
        // Unity's defaults: plays on awake, loops, 5 s per cycle.
        [SerializeField] internal bool playOnAwake = true;
        [SerializeField] internal bool loop = true;
        [SerializeField] internal float duration = 5f;

        [NonSerialized] private bool playing;
        [NonSerialized] private float elapsed;

        public bool isStopped
        {
            get { return !playing; }
        }

        // Like Unity's default withChildren: child systems play and stop along.
        public void Play()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                if (!ps.playing) ps.elapsed = 0f;
                ps.playing = true;
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
            {
                ps.playing = false;
                ps.elapsed = 0f;
            }
        }

        private void OnEnable()
        {
            if (playOnAwake)
            {
                playing = true;
                elapsed = 0f;
            }
        }

        private void OnDisable()
        {
            playing = false;
        }

        // Simulated in scaled time; a one-shot system stops after its duration.
        private void Update()
        {
            if (!playing || loop) return;
            elapsed += Time.deltaTime;
            if (elapsed >= duration) playing = false;
        }
    }
}
