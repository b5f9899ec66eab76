using ActionSystem;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// One line of bubble text with how long it shows and how fast its characters appear.
/// </summary>
[System.Serializable]
public class Taunt
{
    [TextArea(1, 3)]
    public string text;
    public float dur;
    /// <summary>
    /// Time in between characters in the set text
    /// </summary>
    public float stepTime;

    public Taunt(string message, float duration, float sTime)
    {
        text = message;
        dur = duration;
        stepTime = sTime;
    }
}

public class SassBubble : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI sassText;
    [SerializeField] private GameObject bubbleObject;
    [SerializeField] private Vector3 offset;
    [SerializeField] private List<Taunt> taunts;
    [HideInInspector] public GameObject target;
    private string currentText;
    private string totalText;

    private ActionList actionList;

    [SerializeField] private AudioClip chatter;


    // Start is called before the first frame update
    void Start()
    {
        actionList = new ActionList();
        Sass();
    }

    public void SetText(Taunt taunt)
    {
        actionList.Clear();
        actionList.Add(new ShowFor(bubbleObject, taunt.dur));
        actionList.Add(new EnableFor(sassText, taunt.dur));
        actionList.Add(new StepText(sassText, taunt.text, taunt.stepTime));
        // The bubble object is destroyed shortly after the taunt ends, so each bubble shows one
        // taunt.
        actionList.Add(new Kill(gameObject, 0.1f, taunt.dur + 0.1f));
    }

    /// <summary>
    /// Picks a random taunt from the prewritten taunt list
    /// </summary>
    private void Sass()
    {
        // The integer Range excludes the upper bound, so every index is valid; an empty list
        // throws.
        int index = Random.Range(0, taunts.Count);
        SetText(taunts[index]);
    }

    /// <summary>
    /// Sets the next taunt that the minion will say. Only called in specific events.
    /// </summary>
    /// <param name="taunt"> The taunt the minion will say, with its duration and the time in between characters. </param>
    public void GiveSass(Taunt taunt)
    {
        SetText(taunt);
    }



    public void GiveSass(string text)
    {
        // Taunts given as plain text show for 0.75 seconds with 0.2 seconds per character.
        Taunt tempTaunt = new Taunt(text, 0.75f, 0.2f);
        SetText(tempTaunt);
    }



    // Update is called once per frame
    void Update()
    {
        // Follows the target every frame; target must be set before the first Update.
        transform.position = target.transform.position + offset;
        actionList.Update(Time.deltaTime);
    }
}
