// Stand-in for UnityEngine.Playables.PlayableDirector (DirectorModule) and UnityEngine.Video.VideoPlayer (VideoModule): a clock, nothing shown.
using System;
using UnityEngine;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        // Set by the host: whether it starts on awake, and the timeline's length (it holds at the end).
        [SerializeField] internal bool playOnAwake = true;
        [SerializeField] internal double duration = double.PositiveInfinity;

        [NonSerialized] private bool playing;

        public double time { get; set; }

        internal bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            if (time >= duration) time = 0.0;
            playing = true;
        }

        public void Pause()
        {
            playing = false;
        }

        private void Awake()
        {
            if (playOnAwake) Play();
        }

        // Timelines run on game time (scaled).
        private void Update()
        {
            if (!playing) return;
            time += Time.deltaTime;
            if (time >= duration)
            {
                time = duration;
                playing = false;
            }
        }
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        // Set by the host: whether it starts on awake, and the clip's length in seconds.
        [SerializeField] internal bool playOnAwake = true;
        [SerializeField] internal double clipLength = 0.0;

        [NonSerialized] private bool playing;
        [NonSerialized] private bool prepared;

        public double time { get; set; }

        // As in Unity, the length reads 0 until the player has prepared the clip.
        public double length
        {
            get { return prepared ? clipLength : 0.0; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Pause()
        {
            playing = false;
        }

        private void Awake()
        {
            if (playOnAwake) Play();
        }

        private void OnDisable()
        {
            playing = false;
        }

        private void LateUpdate()
        {
            if (playing) prepared = true;
        }

        // Preparing takes the first frame of play; then video runs in real time and stops at its
        // end, time holding there.
        private void Update()
        {
            if (!playing || !prepared) return;
            time += Time.unscaledDeltaTime;
            if (time < clipLength) return;
            time = clipLength;
            playing = false;
        }
    }
}
