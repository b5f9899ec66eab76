/*
 * Spawns a gauge item under this object for each construct request and removes items once they
 * report done. Each OnConstruct method instantiates the prefab and hands the new item its total
 * duration, the times its picture pulses and its sprite; the three differ only in those values.
 * Items run on their own, so several can be on screen at once. Update polls them every frame and
 * destroys finished ones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConstructQueue : MonoBehaviour
{
  [SerializeField] ConstructUIItem itemPrefab;

  [Header("Construct References")]
  [SerializeField] KrillCannon cannonRef;
  [SerializeField] KrillHammer hammerRef;
  [SerializeField] KrillHookshot grappleRef;
  private Player player;
  private PlayerController pc;

  [Header("Krill Construct Costs")]

  [SerializeField] private float cannonCost;
  [SerializeField] private float hammerCost;
  [SerializeField] private float grappleCost;
  [SerializeField] private Sprite cannonSprite;
  [SerializeField] private Sprite grappleSprite;
  [SerializeField] private Sprite hammerSprite;

  List<ConstructUIItem> items = new List<ConstructUIItem>();
  void Start()
  {

    pc = PlayerController.Instance;


    player = FindAnyObjectByType<Player>();
  }

  public void OnConstructCannon()
  {
    // The new instance is appended, so items[items.Count - 1] below is always the item just
    // created.
    items.Add(Instantiate(itemPrefab, transform));
    KrillCannon cannon = itemPrefab.GetComponent<KrillCannon>();
    ConstructUIItem lastItem = items[items.Count - 1];
    float totalDuration = 5f;
    List<float> actionTriggerTimes = new List<float>();
    // Three pulses land near the end of the 5 s fill: at 3.5, 4 and 4.5 s.
    actionTriggerTimes.Add(3.5f);
    actionTriggerTimes.Add(4f);
    actionTriggerTimes.Add(4.5f);
    lastItem.Init(totalDuration, actionTriggerTimes, cannonSprite);
  }

  public void OnConstructHammer()
  {
    items.Add(Instantiate(itemPrefab, transform));
    ConstructUIItem lastItem = items[items.Count - 1];
    float totalDuration = 1f;
    List<float> actionTriggerTimes = new List<float>();
    // The single pulse at 0.75 s of the 1 s fill is the last trigger, so the picture grows and
    // stays large.
    actionTriggerTimes.Add(0.75f);
    lastItem.Init(totalDuration, actionTriggerTimes, hammerSprite);
  }

  public void OnConstructHookshot()
  {
    items.Add(Instantiate(itemPrefab, transform));
    ConstructUIItem lastItem = items[items.Count - 1];
    float totalDuration = 1f;
    List<float> actionTriggerTimes = new List<float>();
    actionTriggerTimes.Add(0.75f);
    lastItem.Init(totalDuration, actionTriggerTimes, grappleSprite);
  }

  private void Update()
  {
    if (items.Count > 0)
    {
      // Removing inside a forward loop needs i-- so the item that slides into index i is still
      // checked. With [A, B] and A done, B moves to index 0 and is checked after i returns to 0.
      for (int i = 0; i < items.Count; i++)
      {
        if (items[i].IsDone)
        {
          Destroy(items[i].gameObject);
          items.RemoveAt(i);
          i--;
        }
      }
    }
  }
}
