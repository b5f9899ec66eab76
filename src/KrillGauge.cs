using UnityEngine;
using UnityEngine.UI;

public class KrillGauge : MonoBehaviour {
    #region References

    [Header("References")]
    [SerializeField, Tooltip("The background of the gauge with the slots")]
    private RawImage gaugeSlotBG;
    [SerializeField, Tooltip("The fill of the gauge with the slots")]
    private Image gaugeSlotFill;
    [SerializeField, Tooltip("The mask used for creating the fill effect of the image")]
    private RectMask2D gaugeFillMask;
    [SerializeField, Tooltip("The mask used for creating the sub-maximum effect")]
    private RectMask2D gaugeSlotMask;
    [SerializeField, Tooltip("The Highlight/Backdrop color for the krill Gauge")]
    private Image highlightGaugeFill;

    #endregion

    #region Lerp Variables

    [Header("Lerp Variables")]
    [SerializeField]
    private float lerpSpeed; // in seconds
    private float tempCurrent = 10; // the temporary krill stat for testing
    private float maxGaugeSize = 870; // the true max size of the gauge
    private float priorFill;
    private float fill;
    private float lerpTime;
    private float priorFillAmount;
    public float fillAmount;
    public float currMaxFillAmount;
    public float trueMaxFillAmount;


    #endregion

    #region Color Shifting Gauge

    private Color originalColor; // for converting back from the timer backs to the original color
    private bool shiftColors;
    private readonly float shiftTimeMax = 0.25f; // the MAX time for shifting colors
    private int shiftIndex;
    private float shiftTimeLeft;

    #endregion

    #region Colors

    [Header("Colors")]
    [SerializeField]
    private Color soloModeColor;
    [SerializeField]
    private Color swarmModeColor;

    #endregion

    private void Awake() {
        fill = 1;
        priorFill = fill;
        priorFillAmount = fillAmount;
        maxGaugeSize = 870;

        lerpTime = lerpSpeed;
        originalColor = gaugeSlotFill.GetComponent<Image>().color;

        // no shift yet
        shiftColors = false;
        shiftIndex = 0;
        shiftTimeLeft = shiftTimeMax;
    }

    // Update is called once per frame
    private void Update() {
        if (lerpTime < lerpSpeed) {
            // The bar lerps in raw krill units and divides by trueMaxFillAmount to get
            // Image.fillAmount in 0..1; e.g. 30 of 60 shows 0.5. A trueMaxFillAmount of 0 divides
            // by zero.
            gaugeSlotFill.fillAmount = Mathf.Lerp(priorFillAmount, fillAmount, lerpTime / lerpSpeed) / trueMaxFillAmount;
            // Clamping to lerpSpeed lets the check below snap to the exact target on the last
            // frame instead of leaving a partial lerp value.
            lerpTime = Mathf.Clamp(lerpTime + Time.deltaTime, 0, lerpSpeed);

            if (lerpTime >= lerpSpeed) {
                gaugeSlotFill.fillAmount = fillAmount / trueMaxFillAmount;
            }
        }
        
        if (shiftColors) {
            shiftTimeLeft -= Time.deltaTime;
            if (shiftTimeLeft <= 0) {
                shiftIndex += 1;
                // Cycles through four colour legs: original to pink, pink to blue, blue to green,
                // green back to original.
                shiftIndex %= 4;
                shiftTimeLeft = shiftTimeMax;
            }

            if (shiftIndex == 0) {
                // The lerp factor runs 0 to 1 over each 0.25 s leg as shiftTimeLeft counts down.
                gaugeSlotFill.GetComponent<Image>().color = Color.Lerp(originalColor, new Color32(255, 83, 233, 255), (shiftTimeMax - shiftTimeLeft) / shiftTimeMax);
            } else if (shiftIndex == 1) {
                gaugeSlotFill.GetComponent<Image>().color = Color.Lerp(new Color32(255, 83, 233, 255), new Color32(84, 105, 255, 255), (shiftTimeMax - shiftTimeLeft) / shiftTimeMax);
            } else if (shiftIndex == 2){
                gaugeSlotFill.GetComponent<Image>().color = Color.Lerp(new Color32(84, 105, 255, 255), new Color32(83, 255, 116, 255), (shiftTimeMax - shiftTimeLeft) / shiftTimeMax);
            } else {
                gaugeSlotFill.GetComponent<Image>().color = Color.Lerp(new Color32(83, 255, 116, 255), originalColor, (shiftTimeMax - shiftTimeLeft) / shiftTimeMax);
            }
        }

        float effFill = gaugeSlotFill.fillAmount;
        // The highlight drops in steps of 0.2 as the fill crosses each fifth; e.g. fill 0.45
        // floors to 2 steps, so the highlight is 1 - 0.4 = 0.6.
        highlightGaugeFill.fillAmount = 1 - ((0.2f) * Mathf.FloorToInt(effFill/0.2f));
    }

    #region Krill Management

    public void OnKrillChange(float krillDelta) {
        // The new amount is kept between 0 and the current cap, so overfilling or overspending
        // clamps rather than going negative.
        AdjustFillAmount(Mathf.Clamp(fillAmount + krillDelta, 0f, currMaxFillAmount));
    }

    public void OnKrillMaxChange(float maxDelta) {
        // The cap can never exceed trueMaxFillAmount or go below 0; the slot mask is redrawn at
        // once to show the new cap.
        currMaxFillAmount = Mathf.Clamp(currMaxFillAmount + maxDelta, 0f, trueMaxFillAmount);
        SetGaugeSlotMaskAmount(currMaxFillAmount);

        // Lowering the cap below the current amount pulls the fill down to the cap, animated like
        // any other change.
        if (fillAmount > currMaxFillAmount) {
            AdjustFillAmount(currMaxFillAmount);
        }
    }

    public bool HasKrill() {
        return fillAmount > 0;
    }

    #endregion
    
    /// <summary>
    /// Function to change the percentage from the 
    ///   value calculation of the gauge (lerping)
    /// </summary>
    /// <param name="percentage"> the percentage of krill left in the gauge </param>
    private void AdjustFill(float percentage) {
        priorFill = fill;
        fill = percentage;

        lerpTime = 0f;
    }

    /// <summary>
    /// Function to change the percentage from the 
    ///   fillAmount calculation of the gauge (lerping)
    /// </summary>
    /// <param name="newAmount"> the percentage of krill left in the gauge </param>
    private void AdjustFillAmount(float newAmount) {
        priorFillAmount = fillAmount;
        fillAmount = newAmount;

        lerpTime = 0f;
    }

    /// <summary>
    /// Function to change the size of the RectMask for the actual Krill Gauge based on the 
    /// inputted percentage to the game object transform appropriately via the padding.
    /// </summary>
    /// <param name="percentage"> the percentage of krill remaining in the gauge </param>
    private void SetGaugeFillMask(float percentage) {
        float fillWidth = maxGaugeSize * percentage;
        Vector4 rmPadding = gaugeFillMask.padding;
        rmPadding.z = maxGaugeSize - fillWidth;

        gaugeFillMask.padding = rmPadding;
    }

    public void SetGaugeFillMaskAmount(float newAmount) {
        Vector4 rmPadding = gaugeFillMask.padding;
        // Padding on the right edge hides the unfilled part; e.g. 870 * (60 - 45) / 60 = 217.5
        // pixels hidden. The argument is not used; fillAmount is read instead.
        rmPadding.z = maxGaugeSize * ((trueMaxFillAmount - fillAmount) / trueMaxFillAmount);
        gaugeFillMask.padding = rmPadding;
    }

    public void SetGaugeSlotMaskAmount(float newAmount) {
        Vector4 rmPadding = gaugeSlotMask.padding;
        // Same padding rule as the fill mask but driven by currMaxFillAmount, hiding slots above
        // the current cap.
        rmPadding.z = maxGaugeSize * ((trueMaxFillAmount - currMaxFillAmount) / trueMaxFillAmount);
        gaugeSlotMask.padding = rmPadding;
    }

    public void InitDisplay() {
        // Lays out both masks from the current values, so it should run after fillAmount and both
        // maxima are set.
        SetGaugeFillMaskAmount(fillAmount);
        SetGaugeSlotMaskAmount(currMaxFillAmount);
    }

    public void ToggleOverkrill(bool overkrill) {
        // Flips the flag rather than setting it from the argument, so calls must alternate on and
        // off to stay in step.
        shiftColors = !shiftColors;
        if (!overkrill) {
            // When overkrill ends, the cycling colour is replaced by the colour of the active
            // control mode.
            gaugeSlotFill.GetComponent<Image>().color = GetModeColor();
        }
    }

    public void UpdateColor() {
        // Leaves the colour alone while cycling so a mode switch does not override the overkrill
        // effect.
        if (shiftColors)
            return;
        gaugeSlotFill.GetComponent<Image>().color = GetModeColor();
    }

    public Color GetModeColor() {
        return PlayerController.Instance.ActiveControl == PlayerController.ControlType.Solo 
            ? soloModeColor 
            : swarmModeColor;
    }

    /* Getter/Setter Methods */

    private float CurrentValue {
        get { return tempCurrent; }
        set { tempCurrent = value; }
    }

    private float MaxValue {
        get { return 10; }
    }

    public float Fill {
        get { return fill; }
    }

    public float PriorFill {
        get { return priorFill; }
    }


}
