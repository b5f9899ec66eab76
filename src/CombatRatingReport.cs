/*
 * Shows the end-of-encounter report panel. Each time an encounter ends, it fills in the rank
 * image, rating text, damage, duration, encounter name and a krill name, and it queues the panel's
 * slide in and back out. Update drives those queued actions with time corrected for the current
 * time scale. It listens on a static encounter event, and OnDestroy removes that listener.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using Unity.VisualScripting;
using ActionSystem;
using static PlayerController;
using UnityEngine.UIElements;

public class CombatRatingReport : MonoBehaviour
{
    [SerializeField] private float outOffset;
    private Vector3 outPosition;
    private Vector3 startPosition;

    ActionList actionList;

    [Header("References")]
    [SerializeField] TextMeshProUGUI comboRating;
    [SerializeField] TextMeshProUGUI damageText;
    [SerializeField] TextMeshProUGUI encounterLenText;
    [SerializeField] TextMeshProUGUI encounterNameText;
    [SerializeField] TextMeshProUGUI bestKrillText;
    [SerializeField] RawImage rankingImage;
    [SerializeField] ComboBar comboBar;
    [SerializeField] Texture[] ratingTextures;

    private ComboManager comboManager;

    [Header("Krill Names")]
    [SerializeField] List<string> krillNames;


    [Header("Positions")]
    [SerializeField] GameObject reportBody;
    [SerializeField] Transform endPos;
    [SerializeField] Transform hidePos;

    [Header("End of Encounter Effects")]
    [SerializeField] float slowWeight;

    private float timeToComplete;
    private float currentTTC;
    private float totalDamageValue;
    private float currentDamageValue;
    void Start()
    {
        startPosition = transform.position;
        outPosition = transform.position + new Vector3(GetComponent<RectTransform>().rect.width / 4, 0, 0);
        actionList = new ActionList();
        comboManager = FindObjectOfType<ComboManager>();

        Encounter.OnAnyEncounterEndEvents.AddListener(UpdateReport);
    }

    void OnDestroy()
    {
        // The event is static, so a report gone with its scene must leave it.
        Encounter.OnAnyEncounterEndEvents?.RemoveListener(UpdateReport);
    }

    public void UpdateReport()
    {
        // A negative scoreIndex clamps to 0, so below the first rank the first texture is still
        // shown.
        rankingImage.texture = ratingTextures[Mathf.Clamp(comboManager.scoreIndex, 0, 100)];
        rankingImage.color = comboBar.CurrentRatingColor;

        Easing.EaseType easeType = Easing.EaseType.Linear;
        // Both slides get shorter as slowWeight grows: with slowWeight 0.5 each lasts 0.25
        // seconds. The exit move is given 4 where the entry move has 0.
        actionList.Add(new Move(endPos.position, reportBody, 0.5f * (1 - slowWeight), 0f, ActionGroup.KrillMovement, false, easeType));
        actionList.Add(new Move(hidePos.position, reportBody, 0.5f * (1 - slowWeight), 4f, ActionGroup.KrillMovement, false, easeType));

        if(slowWeight > 0)
        {
            actionList.Add(new HitStop(gameObject, slowWeight, 0.5f));
        }

        if (comboManager.scoreIndex >= 0)
        {
            comboRating.text = comboManager.scoreNames[comboManager.scoreIndex];
        }
        else
        {
            comboRating.text = "BAD";
        }

        damageText.text = "Total Damage: " + Encounter.GetEncounterPlayerDamage().ToString() + " krillion";
        // Shown as hours, minutes and seconds, so 125 seconds becomes 00:02:05.
        TimeSpan time = TimeSpan.FromSeconds(Encounter.GetEncounterLength);
        encounterLenText.text = "Time: " + time.ToString(@"hh\:mm\:ss");

        encounterNameText.text = CheckpointManager.GetLastEncounter().encounterName;

        if (FinalSceneShow.IsFinale)
        {
            bestKrillText.text = "King Krilliam";
        }
        else
        {
            // The integer overload of Random.Range excludes its upper bound, so the index stays
            // inside the list.
            int randomIndex = UnityEngine.Random.Range(0, krillNames.Count);
            string krillName = krillNames[randomIndex];
            bestKrillText.text = krillName;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // bug: when timeScale is at 0, the cooldown is long
        //      this stops action at 0
        float dampening = Mathf.Max(Time.timeScale, 0.0001f);
        // Dividing by the time scale turns scaled delta time back into real time, so the panel
        // keeps its speed during hit stop. A delta of 0.01 at scale 0.5 gives 0.02.
        actionList.Update(Time.deltaTime / dampening);
    }
}
