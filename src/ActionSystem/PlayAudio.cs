/*
 * Starts a clip at Start, either as a one-shot through AudioManager or by assigning it to the
 * given AudioSource and calling Play, then waits out its duration. End is not overridden, so the
 * sound is not stopped when the action finishes; the duration only sets how long the action runs.
 */
using UnityEngine;
using static Easing;

namespace ActionSystem
{
    public class PlayAudio : Action
    {
        /// <summary>
        /// Used only on the non-one-shot path; a one-shot ignores it.
        /// </summary>
        private AudioSource source;
        private AudioClip myClip;
        private bool isOneShotClip;

        private float volume;

        public PlayAudio(AudioSource src, AudioClip clip, bool isOneShot, float duration, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false) :
            base(duration, delay, group, isBlocking)
        {
            source = src;
            myClip = clip;
            isOneShotClip = isOneShot;
            volume = 1;
        }

        public PlayAudio(AudioSource src, AudioClip clip, bool isOneShot, float duration, float vol, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false) :
            base(duration, delay, group, isBlocking)
        {
            source = src;
            myClip = clip;
            isOneShotClip = isOneShot;
            volume = vol;
        }

        public override void Start()
        {
            base.Start();

            // A one-shot goes through AudioManager at the stored volume. The constructor without
            // vol plays it at full volume.
            if (isOneShotClip)
            {
                AudioManager.Instance.PlayOneShot(myClip, volume);
            }else
            {
                // Assigning clip replaces the source's previous clip, and Play restarts from the
                // beginning if it was already playing.
                source.clip = myClip;
                source.Play();
            }
        }

        public override bool Execute(float dt)
        {
            return IsDone;
        }
    }
}
