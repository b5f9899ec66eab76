/*
 * Moves an AudioSource's volume from the value it holds at Start toward endVol along the chosen
 * easing curve, and reports done once PercentDone reaches 1.
 */
using UnityEngine;
using static Easing;

namespace ActionSystem {
    /// <summary>
    /// Fades an audio source to the specified volume over the specified duration.
    /// End value: AudioSource.volume
    /// </summary>
    public class AudioFadeAction : Action {
        AudioSource m_src;
        float m_startVol, m_endVol;

        public AudioFadeAction(AudioSource src, float endVol, float duration, float delay = 0, ActionGroup group = ActionGroup.NoGroup, EaseType _ease = EaseType.Linear, bool isBlocking = false) :
            base(duration, delay, group, isBlocking, _ease) {
            m_src = src;
            m_endVol = endVol;
        }

        public override void Start() {
            // Read here rather than in the constructor, so a fade queued behind another begins
            // from whatever volume that one left.
            m_startVol = m_src.volume;
        }

        public override bool Execute(float dt) {
            m_src.volume = Interpolate(easing, UnscaledPercentDone, m_startVol, m_endVol);
            return (PercentDone >= 1.0f);
        }
    }
}
