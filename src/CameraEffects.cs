/*
 * Gives other code a static access point for camera shake through a Cinemachine impulse source on
 * the same object; Awake caches the components, and callers then fire impulses through Instance.
 */
using Cinemachine;
using UnityEngine;

public class CameraEffects : MonoBehaviour
{
    private CinemachineVirtualCamera virtualCamera;
    private CinemachineImpulseSource mainImpulseSource;
    private CinemachineIndependentImpulseListener listener;
    public static CameraEffects Instance { get; private set; }
    private float time;
    // Start is called before the first frame update
    void Awake()
    {
        // Singleton pattern
        Instance = this;
        virtualCamera = GetComponent<CinemachineVirtualCamera>();

        // Trying out an camera shaking method with Cineamachine
        mainImpulseSource = GetComponent<CinemachineImpulseSource>();
        listener = GetComponent<CinemachineIndependentImpulseListener>();
    }

    void Update()
    {
    }
    public void Cinecamerashake(float duration, float intensity, float frequency)
    {
        // These writes change the source's own impulse definition, so the duration, gain and
        // frequency stay in place for later impulses, including those fired by ApplyMotionBlur.
        mainImpulseSource.m_ImpulseDefinition.m_TimeEnvelope.m_SustainTime = duration;
        mainImpulseSource.m_ImpulseDefinition.m_AmplitudeGain = intensity;
        mainImpulseSource.m_ImpulseDefinition.m_FrequencyGain = frequency;
        mainImpulseSource.GenerateImpulse();
    }

    public void ApplyMotionBlur(float intensity = 0.5f, float duration = 1f)
    {
        if (mainImpulseSource != null)
        {
            mainImpulseSource.GenerateImpulse();
        }
    }
}
