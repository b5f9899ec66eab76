/*
 * Tracks a combo score that rises with IncreaseScore, drains after a quiet spell in Update and
 * drops with DecreaseScore. It maps the score to a rank through scoreThresholds and reports every
 * change to the ComboBar. The last threshold is the score cap, and scoreIndex is -1 while the
 * score is below the first threshold.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComboManager : MonoBehaviour
{
    public float score;
    [SerializeField]
    public List<int> scoreThresholds;
    [SerializeField]
    public List<string> scoreLetters;

    [SerializeField]
    public List<string> scoreNames;

    [SerializeField]
    public List<Color> scoreColorsSolo;

    [SerializeField]
    public List<Color> scoreColorsSwarm;


    public float decayDelayTimer = 3f;
    public float decayRate = 1f;
    public float overkrillDuration = 10f;

    [HideInInspector]
    public int scoreIndex;

    /// <summary>
    /// Index of the cap in scoreThresholds. Ranks stop one below it.
    /// </summary>
    private int numScoreLevels;

    private float decayDelayLeft;

    private float overkrillLeft;

    private Player pRef;

    private ComboBar comboBar;

    private void Start()
    {
        score = 0;
        scoreIndex = -1;
        numScoreLevels = scoreThresholds.Count - 1;
        decayDelayLeft = decayDelayTimer;
        pRef = gameObject.GetComponent<Player>();

        GameObject comboBarObj = GameObject.Find("ComboRating");
        comboBar = comboBarObj?.GetComponent<ComboBar>();

    }

    private void Update()
    {
        if (score > 0)
        {
            decayDelayLeft -= Time.deltaTime;
            if (decayDelayLeft <= 0f)
            {
                float oldScore = score;

                // Decay can regress at most one rank per frame, because the check below is an if
                // rather than a loop.
                score = Mathf.Clamp(score - decayRate * Time.deltaTime, 0, scoreThresholds[numScoreLevels]);

                comboBar.OnScoreChange(score - oldScore);

                //regress score
                if (scoreIndex >= 0 && score < scoreThresholds[scoreIndex])
                {
                    scoreIndex--;
                }
            }
        }
    }

    public void IncreaseScore(float scoreDelta)
    {
        //check if score already at/past threshold

        float oldScore = score;

        score += scoreDelta;
        // Any gain restarts the decay delay.
        decayDelayLeft = decayDelayTimer;

        // Advances a rank for each threshold passed. A gain past the cap clamps the score to the
        // cap and reports only the part that fit.
        if (score > scoreThresholds[scoreIndex + 1])
        {
            // For example, with thresholds 10, 20, 30, 40, a gain of 25 from 0 passes 10 and 20
            // and ends at rank 1 with score 25. A gain of 45 ends at rank 2 with the score clamped
            // to 40, and 40 is reported.
            if (scoreIndex < numScoreLevels - 1)
            {
                while (scoreIndex < numScoreLevels - 1 && score > scoreThresholds[scoreIndex + 1]) scoreIndex++;
                score = Mathf.Min(score, scoreThresholds[numScoreLevels]);

                comboBar.OnScoreChange(score - oldScore);
                AudioManager.Instance.PlayComboStageUp(scoreIndex);
                
            } else
            {
                // At the top rank the score is pinned to the cap, and only the room that was left
                // is reported.
                float scoreDiff = scoreThresholds[scoreIndex + 1] - oldScore;
                score = scoreThresholds[scoreIndex+1];
                comboBar.OnScoreChange(scoreDiff);
            }
        } else
        {
            comboBar.OnScoreChange(scoreDelta);
        }
    }

    public void DecreaseScore(float scoreDelta)
    {
        // Unlike decay, this can cross several thresholds, so the loop below may drop more than
        // one rank.
        score = Mathf.Clamp(score - scoreDelta, 0, scoreThresholds[numScoreLevels]);
        comboBar.OnScoreChange(-scoreDelta);

        //regress score
        while (scoreIndex >= 0 && score < scoreThresholds[scoreIndex])
        {
            scoreIndex--;
        }
    }

    public void ResetScore()
    {
        // Resetting also restores the decay delay and refills the overkrill timer.
        score = 0;
        scoreIndex = -1;
        decayDelayLeft = decayDelayTimer;
        overkrillLeft = overkrillDuration;
        comboBar.OnScoreReset();
    }
}
