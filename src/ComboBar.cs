/*
 * Draws the combo meter as one fill per rank and animates it between values. InitDisplay must run
 * first: it stores the rank thresholds and colour lists and starts below the first rank.
 * OnScoreChange keeps a progress value inside the width of the current rank band and steps the
 * rank up or down when progress leaves that band. SetTextValue swaps which letter, fill and name
 * images are shown. Update runs the queued pop and shake actions and eases the visible fill from
 * the previous ratio to the new one.
 */
using System.Collections.Generic;
using TMPro;
using ActionSystem;
using UnityEngine;
using UnityEngine.UI;

public class ComboBar : MonoBehaviour
{

    [SerializeField] Image ratingLetter;
    [SerializeField] Image comboFill;
    [SerializeField] Image ratingName;

    List<int> thresholds;

    [SerializeField] List<Image> letters;
    [SerializeField] List<Image> lettersFill;
    [SerializeField] List<Image> names;

    List<Color> colorsSolo;
    List<Color> colorsSwarm;
    /// <summary>
    /// The colour set follows the player's active control type and is read again on each access.
    /// </summary>
    public List<Color> colors {get{ return PlayerController.Instance.ActiveControl == PlayerController.ControlType.Solo ? colorsSolo : colorsSwarm; }}

    ActionList actionList;
    
    [SerializeField] private Image fill;
    private int numScoreLevels;
    private float overkrillTime;

    [SerializeField] GameObject mask;
    [SerializeField] Transform fillStartPos;
    [SerializeField] Transform fillEndPos;

    public float bgAdjustment;

    [SerializeField] UIShakeControls ratingLetterSlamControls;

    [Header("Lerp Variables")]
    [Tooltip("The speed which the bar lerps down health")]
    [SerializeField] private float lerpSpeed = .1f;

    private float lerpTime;

    private float tempCurrent = 10f;
    public float CurrentValue
    {
        get
        {
            return tempCurrent;
        }
        set
        {
            tempCurrent = value;
        }
    }
    private float priorVal = 10f;

    private float tempMax = 10f;
    public float MaxValue
    {
        get
        {
            return tempMax;
        }
        set
        {
            tempMax = value;
        }
    }

    /// <summary>
    /// Holds the current rank; -1 means below the first threshold, with the letter and name hidden.
    /// </summary>
    private int maxIndex = -1;

    public Image CurrentRankImage { get { return ratingLetter; } }

    public Color CurrentRatingColor
    {
        get
        {
            return colors[Mathf.Clamp(maxIndex, 0, 100)];
        }
    }

    void Awake()
    {
        // Starting lerpTime at lerpSpeed keeps UpdateComboDisplay idle until the first score
        // change.
        lerpTime = lerpSpeed;
        priorVal = CurrentValue;
        actionList = new ActionList();
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        actionList.Update(Time.deltaTime);
        UpdateComboDisplay();
    }

    public void OnScoreChange(float scoreDelta)
    {
        // Change the fill % to represent the increasing score
        priorVal = CurrentValue / MaxValue;
        CurrentValue += scoreDelta;
        // Take thresholds 10, 30, 60 at rank -1. A delta of 15 gives 15 against 10, which moves to
        // rank 0 with band width 20 and progress 5. Adding 50 more climbs to rank 1 with progress
        // 35 of 30, then overflows past the top, which pins rank 1 as full at 60.
        while (CurrentValue > MaxValue)
        {
            float prevExtra = CurrentValue - MaxValue;
            maxIndex++;
            if (maxIndex < numScoreLevels)
            {
                MaxValue = thresholds[maxIndex + 1] - thresholds[maxIndex];
                CurrentValue = prevExtra;
            }
            else
            {
                maxIndex = numScoreLevels - 1;
                MaxValue = thresholds[maxIndex + 1];
                CurrentValue = thresholds[maxIndex + 1];
                Debug.Log("PROBLEM WITH COMBO BAR!!!!!!");
            }
            SetTextValue();

        }
        // Falling works the same way in reverse. At rank 0 with progress 5 of 20, a delta of -8
        // leaves -3, so rank -1 gets band 10 with progress 7. A further drop below zero while
        // already at -1 resets progress to 0.
        while (CurrentValue < 0)
        {
            float prevExtra = CurrentValue;
            maxIndex--;
            if (maxIndex >= 0)
            {
                MaxValue = thresholds[maxIndex + 1] - thresholds[maxIndex];
                CurrentValue = MaxValue + prevExtra;
            }
            else
            {
                if (maxIndex == -1) 
                {
                    MaxValue = thresholds[0];
                    CurrentValue = MaxValue + prevExtra;
                }
                else { 
                    MaxValue = thresholds[0];
                    CurrentValue = 0;
                    maxIndex = -1;
                }
            }
            if (maxIndex == -1) {
                // empty rank, no fill
                ratingLetter.enabled = false;
                ratingName.enabled = false;
            } else
            {
                SetTextValue();

            }
        }
        // Restarts the fill animation in UpdateComboDisplay.
        lerpTime = 0f;
    }

    private void OverkrillDecayScore()
    {
        CurrentValue -= Time.deltaTime;
        // The lerp equals CurrentValue over MaxValue, limited to 0 to 1 because Mathf.Lerp clamps
        // its factor.
        SetFill(Mathf.Lerp(1, 0, (MaxValue - CurrentValue)/MaxValue));
        lerpTime = 0f;
    }

    public void OnScoreReset()
    {
        // Selecting rank 0 for a moment makes the rank-0 images the active ones. The fill cleared
        // below and the hidden letter and name are therefore those of the first rank.
        maxIndex = 0;
        SetTextValue();
        MaxValue = thresholds[0];
        CurrentValue = 0;
        maxIndex = -1;
        SetFill(0);

        ratingLetter.enabled = false;


        ratingName.enabled = false;
    }

	// Update Combo bar to fit new values
    // Called in Update()
	public void UpdateComboDisplay()
	{
		//Represents the percent of total health currently
		if (lerpTime >= lerpSpeed)
			return;

		float currRatio = Mathf.Lerp((priorVal), (CurrentValue / (MaxValue)), lerpTime / lerpSpeed);

		SetFill(currRatio);

		// Clamping stops the animation exactly at lerpSpeed, where the early return then ends it.
		lerpTime = Mathf.Clamp(lerpTime + Time.deltaTime, 0f, lerpSpeed);
	}


    public void InitDisplay(List<int> setThresholds, List<string> setLetters,
        List<string> setNames, List<Color> setColorsSolo, List<Color> setColorsSwarm, float setOverkrillTime){
        thresholds = setThresholds;

        colorsSolo = setColorsSolo;
        colorsSwarm = setColorsSwarm;

        overkrillTime = setOverkrillTime;
        MaxValue = thresholds[0];
        CurrentValue = 0;
        maxIndex = -1;
        // Ranks are the bands between thresholds, so three thresholds give two levels.
        numScoreLevels = setThresholds.Count - 1;
        ratingLetter.enabled = false;
        ratingName.enabled = false;

        SetFill(0);
    }

    // Combo percentage.
    private void SetFill(float percent)
    {
        fill.fillAmount = percent;
    }

    // Fill mask
    public void SetTextValue()
    {
        // negative indices are set to -1
        // index is never too high
        if (maxIndex < 0)
        {
            return;
        }

        // Only a change of rank queues these actions: a pop of the new fill to 1.5 times its size
        // over 0.3 seconds, a delay, and the ramp, steady and damp shakes of the new letter.
        if (ratingLetter != letters[maxIndex])
        {
            Vector2 startScale = letters[maxIndex].rectTransform.sizeDelta;
            Vector2 toScale = letters[maxIndex].rectTransform.sizeDelta * 1.5f;
            float duration = 0.3f;
            Easing.EaseType easeType = Easing.EaseType.Linear;
            actionList.Add(new ActionSystem.ScaleImage(toScale, startScale, lettersFill[maxIndex], duration, 0, ActionGroup.NoGroup, false, easeType));
            actionList.Add(new Delay(duration, ActionGroup.AllGroup, true));

            RectTransform startLetterTransform = letters[maxIndex].rectTransform;
            actionList.Add(ratingLetterSlamControls.GetShakeRampAction(startLetterTransform));
            actionList.Add(ratingLetterSlamControls.GetShakeSteadyAction(startLetterTransform));
            actionList.Add(ratingLetterSlamControls.GetShakeDampAction(startLetterTransform));
        }

        // fill letter
        ratingLetter.enabled = false;
        ratingLetter = letters[maxIndex];
        ratingLetter.enabled = true;


        fill.enabled = false;
        fill = lettersFill[maxIndex];
        fill.enabled = true;

        // rank name
        ratingName.enabled = false;
        ratingName = names[maxIndex];
        ratingName.enabled = true;

        ratingName.color = colors[maxIndex];


        // update combo text
        ratingLetter.color = colors[maxIndex] * bgAdjustment;

        fill.color = colors[maxIndex];
    }
}
