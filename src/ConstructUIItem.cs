/*
 * Shows one construct's progress as a filling gauge with a picture that pulses. Init builds an
 * action list with a gauge fill over the given duration plus grow and shrink tweens at each
 * trigger time. Update runs that list and marks the item done once it empties. SetFill and
 * Increment set the fill directly and also mark it done at full. Init must run before the first
 * Update, because actions is created only there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConstructUIItem : MonoBehaviour
{
  [Header("References")]
  [SerializeField]
  private Image gauge;
  [SerializeField]
  private Image constructImage;

  private bool isDone = false;

  private float duration = 1.0f;
  private float currentFill = 0f;

  private List<float> actionTriggerTimes = new List<float>();

  [SerializeField]
  private Vector2 smallSize;
  [SerializeField]
  private Vector2 largeSize;

  ActionSystem.ActionList actions;

  public bool IsDone
  {
    get { return isDone; }
  }
  public void Init(float duration, List<float> triggerTimes, Sprite image)
  {
    SetConstructImage(image);
    actions = new ActionSystem.ActionList();
    this.duration = duration;
    actionTriggerTimes = triggerTimes;
    ActionSystem.FillImage fillBar = new ActionSystem.FillImage(1, gauge, duration);
    actions.Add(fillBar);

    // Every trigger time gets a 0.2 s grow; all but the last also get a shrink 0.2 s later, so the
    // picture ends large. Times 3.5, 4 and 4.5 give grow, shrink, grow, shrink, grow.
    for (int i = 0; i < actionTriggerTimes.Count; i++)
    {
      ActionSystem.ScaleImage growAction = new ActionSystem.ScaleImage(largeSize, constructImage, 0.2f, actionTriggerTimes[i]);
      actions.Add(growAction);
      if (i + 1 != actionTriggerTimes.Count)
      {
        ActionSystem.ScaleImage shrinkAction = new ActionSystem.ScaleImage(smallSize, constructImage, 0.2f, actionTriggerTimes[i] + 0.2f);
        actions.Add(shrinkAction);
      }
    }
  }

  public void SetConstructImage(Sprite constructTexture)
  {
    constructImage.sprite = constructTexture;
  }
  private void Update()
  {
    if (isDone)
      return;
    actions.Update(Time.deltaTime);
    if (actions.IsEmpty)
    {
      isDone = true;
    }
  }

  public void SetFill(float fillPercent)
  {
    gauge.fillAmount = fillPercent;
    if (fillPercent >= 1.0f)
    {
      isDone = true;
    }
  }

  internal void Increment(float deltaTime)
  {
    currentFill += deltaTime;
    float newScale = currentFill / duration;
    SetFill(newScale);
    if (newScale >= 0.75f)
    {
      // Over the last quarter of the fill the picture lerps from small to large; at 0.875 the
      // factor is (0.875 - 0.75) * 4 = 0.5.
      constructImage.rectTransform.sizeDelta = Vector2.Lerp(smallSize, largeSize, (newScale - 0.75f) * 4f);
    }
  }
}
