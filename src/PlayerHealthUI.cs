/*
 * Drives a health bar with three images. On each health change the background and one fill snap to
 * the new ratio, then Update animates the other fill from the previous ratio to the new one over
 * lerpSpeed seconds. A drop snaps healthFill and lerps delayedFill down, while a gain snaps
 * delayedFill and lerps healthFill up. OnHealthChange restarts the animation by zeroing lerpTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerHealthUI : MonoBehaviour
{
    private float tempCurrent = 10f;


    // Exposed prefab refrences
    [SerializeField] private Image healthFill;
    [SerializeField] public Image delayedFill;
    [SerializeField] public Image HPFillBackground;
    [SerializeField] private KrillGauge kg;

    [Header("Lerp Variables")]
    [Tooltip("The speed which the bar lerps down health")]
    [SerializeField] private float lerpSpeed = 0f;

    private float lerpTime;

    private float priorVal = 10f;

    private float tempMax = 10f;

    public float CurrentValue { get => tempCurrent; set => tempCurrent = value; }

    public float MaxValue { get => tempMax; set => tempMax = value; }

    private void Awake()
    {
        // Starting lerpTime at lerpSpeed means no animation runs until the first health change.
        lerpTime = lerpSpeed;
        priorVal = CurrentValue;
    }

    private void Update()
    {
        UpdateHealthDisplay();
    }

    // Applies any health and displays it
    /// <summary>
    /// Applies a change to the health and displays it.
    /// </summary>
    public void OnHealthChange(float healthDelta)
    {
        // priorVal is stored as a fraction of max and is the lerp's starting point; e.g. 10 of 10
        // dropping by 3 gives priorVal 1 and a target of 0.7.
        priorVal = CurrentValue / MaxValue;
        CurrentValue += healthDelta;
        
        HPFillBackground.fillAmount = CurrentValue / MaxValue;
        if (healthDelta < 0)
        {
            healthFill.fillAmount = CurrentValue / MaxValue;
        }
        else
        {
            delayedFill.fillAmount = CurrentValue / MaxValue;
        }
        lerpTime = 0f;
    }

    public void UpdateHealthDisplay()
    {
        if (lerpTime >= lerpSpeed)
        {
            return;
        }

        if (priorVal < (CurrentValue / MaxValue))
        {
            healthFill.fillAmount = Mathf.Lerp(priorVal, CurrentValue / MaxValue, lerpTime / lerpSpeed);
        }
        else
        {
            delayedFill.fillAmount = Mathf.Lerp(priorVal, CurrentValue / MaxValue, lerpTime / lerpSpeed);
        }

        // Clamping stops lerpTime at exactly lerpSpeed, so both fills are set to the final ratio
        // below and later frames return early.
        lerpTime = Mathf.Clamp(lerpTime + Time.deltaTime, 0f, lerpSpeed);
        if (lerpTime >= lerpSpeed) { healthFill.fillAmount = CurrentValue / MaxValue; delayedFill.fillAmount = CurrentValue / MaxValue; }

        if ((CurrentValue / MaxValue) >= 1f && lerpTime >= lerpSpeed)
        {
            healthFill.fillAmount = MaxValue;
            delayedFill.fillAmount = MaxValue;
        }
    }

    public void InitDisplay()
    {
        healthFill.fillAmount = CurrentValue / MaxValue;
        delayedFill.fillAmount = CurrentValue / MaxValue;

    }


    
}
