/*
 * Makes an object bob and sway on a beat once it is told to sing. Start caches a rest position, a
 * raised position FloatAmplitude above it, two yaw headings either side of the starting
 * orientation, and a beat length. After StartSinging sets the flag, each Update refills the action
 * list whenever it has emptied, with one rotation lasting a beat plus a rise and fall sharing that
 * beat, then advances the list by frame time.
 */
using ActionSystem;
using UnityEngine;
using UnityEngine.Playables;

namespace AI.Boids
{
    public class KrillSinger : MonoBehaviour
    {
        public float FloatBPM;
        public float FloatAmplitude;
        public ParticleSystem NoteParticles;

        private ActionList actionList;

        private PlayableDirector Director;

        private double oldDirectorTime;
        private float ddt;

        private Vector3 startPos, endPos;
        private Vector3 startRot, endRot;

        private float duration;
        private bool rotDir;

        private bool sing = false;

        private void Start()
        {
            actionList = new ActionList();

            startPos = this.transform.position;
            endPos = startPos + Vector3.up * FloatAmplitude;

            // startRot has 30 degrees more yaw than the starting local orientation and endRot has
            // 30 degrees less, so the sway spans 60 degrees.
            startRot = transform.localEulerAngles + Vector3.up * 30f;
            endRot = transform.localEulerAngles + Vector3.up * -30f;

            // Seconds per beat; for example a FloatBPM of 120 gives 0.5 s.
            duration = 60.0f / FloatBPM;
        }

        void Update()
        {
            if (Director != null)
            {
                UpdateDirectorTime();
            }

            if (sing)
            {
                SingLoop();

                actionList.Update(Time.deltaTime);
            }
        }

        private void SingLoop()
        {
            if (actionList.IsEmpty)
            {
                // rotDir starts false, so the first sway goes to endRot and later sways alternate.
                Vector3 targetR = rotDir ? startRot : endRot;
                rotDir = !rotDir;

                actionList.Add(new Rotate(targetR, this.gameObject, duration, 0.0f, ActionGroup.AllGroup, false, Easing.EaseType.Sigmoid));
                // 0.67 and 0.33 add to one beat; with a 0.5 s beat the rise takes 0.335 s and the
                // fall 0.165 s.
                actionList.Add(new Move(endPos, this.gameObject, 0.67f * duration, 0.0f, ActionGroup.AllGroup, true, Easing.EaseType.Sigmoid));
                actionList.Add(new Move(startPos, this.gameObject, 0.33f * duration, 0.0f, ActionGroup.AllGroup, true, Easing.EaseType.Sigmoid));
            }
        }

        private void UpdateDirectorTime()
        {
            ddt = (float)(Director.time - oldDirectorTime);

            oldDirectorTime = Director.time;
        }

        public void StartSinging(PlayableDirector director)
        {

            this.Director = director;
            // Seeding the previous time here keeps the first ddt from counting all the director
            // time elapsed before singing began.
            oldDirectorTime = director.time;

            sing = true;

            NoteParticles.Play();
        }
    }
}
