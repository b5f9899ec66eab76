/*
 * Finale actions that ease a Cinemachine camera's field of view and a named audio source's volume
 * over the action's duration. Each one interpolates with PercentDone on every Execute and reports
 * completion through IsDone.
 */
using Cinemachine;
using UnityEngine;

namespace ActionSystem.Finale
{
    public class CameraZoomAction : Action
    {
        CinemachineVirtualCamera virtualCam;
        float zoomStart;
        float zoomEnd;

        public CameraZoomAction(CinemachineVirtualCamera cam, float zoomEnd, float duration, float delay = 0f, ActionGroup group = ActionGroup.NoGroup, bool blocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(duration, delay, group, blocking, easeType)
        {
            virtualCam = cam;
            this.zoomEnd = zoomEnd;
        }

        public override void Start()
        {
            base.Start();
            // The starting field of view is read here rather than in the constructor, so the zoom
            // begins from whatever lens setting the camera has when the action starts.
            zoomStart = virtualCam.m_Lens.FieldOfView;
        }

        public override bool Execute(float dt)
        {
            virtualCam.m_Lens.FieldOfView = Mathf.Lerp(zoomStart, zoomEnd, PercentDone);
            return IsDone;
        }
    }

    public class MusicFadeout : Action
    {
        float start;
        float end;
        string audioSourceName;

        public MusicFadeout(float startVolume, float endVolume, string sourceName, float duration, float delay = 0f, ActionGroup group = ActionGroup.NoGroup, bool blocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) : base(duration, delay, group, blocking, easeType)
        {
            audioSourceName = sourceName;
            end = endVolume;
            start = startVolume;
        }

        public override bool Execute(float dt)
        {
            // Mathf.Lerp clamps its fraction to the range 0 to 1, so the volume stays between
            // start and end. AudioManager looks up the source by name on every call.
            AudioManager.Instance.SetAudioSourceLevel(audioSourceName, Mathf.Lerp(start, end, PercentDone));
            return IsDone;
        }
    }
}
