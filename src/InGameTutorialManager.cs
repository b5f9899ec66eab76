using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds an empty task list; the show and hide methods do nothing yet.
/// </summary>
public class InGameTutorialManager : MonoBehaviour
{
  private List<PlayerTutorialTask> PlayerTutorialTasks;

  // Start is called before the first execution of Update after the MonoBehaviour is created
  void Start()
  {
    PlayerTutorialTasks = new List<PlayerTutorialTask>();

  }

  // Update is called once per frame
  void Update()
  {
    
  }

  public void ShowText()
  {

  }

  public void HideText()
  {

  }
}
