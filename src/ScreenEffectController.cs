/*
 * Controls two URP renderer features through a static instance set in Awake: a screen wave and a
 * damage vignette, both switched off in Start. The static wrappers pass calls to the instance
 * methods, which write effect parameters into each feature's material, so the component must be
 * awake in the scene before they are called. Show and Hide switch only the wave feature, and
 * Update advances the action list by the frame time.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class ScreenEffectController : MonoBehaviour
{
    public static ScreenEffectController instance;

    [Header("Time Stats")]
    [SerializeField] private float screenWaveLength;

    [Header("References")]
    [SerializeField] private ScriptableRendererFeature _screenWave;
    [SerializeField] private Material swMaterial;
    [SerializeField] private ScriptableRendererFeature _damageVignette;
    [SerializeField] private Material damageMaterial;

    float screenWaveTimer;
    private ActionSystem.ActionList actionList;
    /// <summary>
    /// Setting instance in Awake makes it ready before the Start of objects in the same scene load;
    /// a later component replaces it.
    /// </summary>
    void Awake()
    {
        instance = this;
        actionList = new ActionSystem.ActionList();
    }

    // Start is called before the first frame update
    void Start()
    {
        _screenWave.SetActive(false);
        _damageVignette.SetActive(false);
    }

    void Update()
    {
        actionList.Update(Time.deltaTime);
    }

    public void UpdateScreenWave(float wavePercentage, float waveSize, float waveSpeed, Vector2 location)
    {
        // The shader distance is the given percentage minus 0.1, so 0.6 writes 0.5. The focal
        // point is always the screen center.
        screenWavePercentage = wavePercentage - 0.1f;
        swMaterial.SetFloat("_WaveDistanceFromCenter", screenWavePercentage);
        swMaterial.SetFloat("_Size", waveSize);
        swMaterial.SetVector("_FocalPoint", new Vector2(.5f, .5f));
    }

    float screenWavePercentage = Shader.PropertyToID("_WaveDistanceFromCenter");
    float vignettePower = Shader.PropertyToID("_VignettePower");
    float vignetteIntensity = Shader.PropertyToID("_VignetteIntensity");
    /// <summary>
    /// Turns the feature on or off and writes power and intensity even when turning it off.
    /// HideDamageVignette passes the same values as ShowDamageVignette's defaults.
    /// </summary>
    public void DamageVignetteSet(float power, float intensity, bool state)
    {
        _damageVignette.SetActive(state);
        damageMaterial.SetFloat("_VignettePower", power);
        damageMaterial.SetFloat("_VignetteIntensity", intensity);
    }

    public static void UpdateWave(Vector2 location, float waveSize, float waveSpeed, float percent)
    {
        instance.UpdateScreenWave(percent, waveSize, waveSpeed, location);
    }

    public static void ShowDamageVignette(float power = 3.5f, float intensity = 1.5f)
    {
        instance.DamageVignetteSet(power, intensity, true);
    }

    public static void HideDamageVignette()
    {
        instance.DamageVignetteSet(3.5f, 1.5f, false);
    }

    internal static void Hide()
    {
        instance._screenWave.SetActive(false);
    }

    internal static void Show()
    {
        instance._screenWave.SetActive(true);
    }
}
