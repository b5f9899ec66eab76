// Stand-in for Cinemachine virtual cameras, target groups and impulses (com.unity.cinemachine 2.x): settings kept, no camera driven.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct LensSettings
    {
        // Vertical field of view in degrees.
        public float FieldOfView;
    }

    public class CinemachineVirtualCameraBase : MonoBehaviour
    {
        [SerializeField] private Transform m_LookAt;

        public virtual Transform LookAt
        {
            get { return m_LookAt; }
            set { m_LookAt = value; }
        }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = new LensSettings { FieldOfView = 40f };
    }

    public class CinemachineTargetGroup : MonoBehaviour
    {
        [Serializable]
        public struct Target
        {
            public Transform target;
            public float weight;
            public float radius;
        }

        public Target[] m_Targets = new Target[0];

        // True when no member has a live target with weight.
        public bool IsEmpty
        {
            get
            {
                foreach (Target t in m_Targets)
                {
                    if (t.target != null && t.weight > 0f) return false;
                }
                return true;
            }
        }

        public void AddMember(Transform t, float weight, float radius)
        {
            List<Target> list = new List<Target>(m_Targets ?? new Target[0]);
            list.Add(new Target { target = t, weight = weight, radius = radius });
            m_Targets = list.ToArray();
        }

        public void RemoveMember(Transform t)
        {
            List<Target> list = new List<Target>(m_Targets ?? new Target[0]);
            int i = list.FindIndex(m => m.target == t);
            if (i < 0) return;
            list.RemoveAt(i);
            m_Targets = list.ToArray();
        }
    }

    public class CinemachineImpulseManager
    {
        private CinemachineImpulseManager()
        {
        }

        [Serializable]
        public struct EnvelopeDefinition
        {
            public float m_SustainTime;
        }
    }

    [Serializable]
    public class CinemachineImpulseDefinition
    {
        public CinemachineImpulseManager.EnvelopeDefinition m_TimeEnvelope = new CinemachineImpulseManager.EnvelopeDefinition { m_SustainTime = 0.2f };
        public float m_AmplitudeGain = 1f;
        public float m_FrequencyGain = 1f;
    }

    public class CinemachineImpulseSource : MonoBehaviour
    {
        public CinemachineImpulseDefinition m_ImpulseDefinition = new CinemachineImpulseDefinition();

        // How many impulses were generated.
        [NonSerialized] internal int impulseCount;
        // When the last impulse's sustain ends (Time.time).
        [NonSerialized] internal float impulseEnd;

        public void GenerateImpulse()
        {
            // No signal is sent: unlike Cinemachine, nothing shakes; only the count and the
            // sustain's end are kept.
            impulseCount++;
            impulseEnd = Time.time + m_ImpulseDefinition.m_TimeEnvelope.m_SustainTime;
        }
    }

    /// <summary>
    /// Empty here, while Cinemachine's listener moves its own object by the impulses it receives.
    /// </summary>
    public class CinemachineIndependentImpulseListener : MonoBehaviour
    {
    }
}
