/*
 * Runs the tutorial prompt queue. AddTask enqueues tasks, the front one is shown in the text box
 * and image, and LateUpdate checks it for completion. All visual changes go through one action
 * list, and tasks are only checked or updated while that list is empty. A completed task either
 * plays a green tint and pulse, then is removed by a delayed RemoveTaskAction, or is removed at
 * once. Removal slides the box and, if another task waits, swaps its content in. TutorialTask
 * turns brace placeholders into sprite tags.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Unity.VisualScripting;
using System.ComponentModel.Design;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;

[System.Serializable]
public class MoveAnimationControls
{
  public float duration;
  public Easing.EaseType easeType;
  public AnimationCurve Curve;
}

public class TutorialTaskManager : MonoBehaviour
{
  [SerializeField]
  MoveAnimationControls textMovingOnScreenControls = new MoveAnimationControls();
  [SerializeField]
  MoveAnimationControls textMovingOffScreenControls = new MoveAnimationControls();

  /// <summary>
  /// The front of the queue is the current task; it is the only one updated and displayed.
  /// </summary>
  private Queue<TutorialTask> taskList = new Queue<TutorialTask>();

  [SerializeField]
  private TMP_Text tutorialTextBox;

  [SerializeField]
  RectTransform tutorialTextRect;
  [SerializeField]
  private Sprite defaultSprite;
  [SerializeField]
  private Image TutorialImage;

  [SerializeField]
  private Vector3 textOffScreenPos;
  [SerializeField]
  private Vector3 textOnScreenPos;

  private string tutorialText;
  protected ActionSystem.ActionList actionList;
  /// <summary>
  /// True while a completion effect sequence is pending. It stops LateUpdate from starting a second
  /// removal of the same task, and it tells ClearTaskList that a queued RemoveTaskAction must be
  /// cancelled.
  /// </summary>
  private bool waitingForTaskRemoval;
  /// <summary>
  /// Set by TriggerTutorial. Once the queue is empty and no actions run, the arrow is shown once
  /// and the flag is reset.
  /// </summary>
  bool tutorialTriggered = false;

  // Current Task just needs to hop between tasks and update the other UI
  // Start is called before the first execution of Update after the MonoBehaviour is created
  void Start()
  {
    actionList = new ActionSystem.ActionList();

  }

  // Update is called once per frame
  void LateUpdate()
  {
    if (taskList.Count != 0)
    {
      // Nothing is decided while any action is queued, so a task is not checked until its slide,
      // text change and effects have run.
      if (actionList.IsEmpty)
      {
        if (taskList.Peek().checkHasBeenCompleted())
        {
          if (!waitingForTaskRemoval)
          {
            // The click sound plays only when removal starts, not on the frames spent waiting for
            // the effects.
            CutSceneUI.Instance.buttonClickSound.Play();
            RemoveTaskActions();
          }
        }
        else
        {
          // SetCurrent lets a PlayerTutorialTask accept its input. ChangeTaskVisuals re-queues the
          // text each time this branch runs, so the sprite placeholders follow a change of input
          // device.
          taskList.Peek().SetCurrent();
          taskList.Peek().UpdateTask(Time.deltaTime);
          ChangeTaskVisuals();
        }
      }
    }
    else if (actionList.IsEmpty)
    {
      tutorialTextRect.position = textOffScreenPos;
      if (tutorialTriggered)
      {
        // end the task manager
        // find the tutorial arrow
        GameObject arrow = CutSceneUI.Instance.arrow;
        // The flag stays set until an arrow exists, so showing it is retried on each idle frame.
        if (arrow)
        {
          arrow.SetActive(true);
          tutorialTriggered = false;
        }
      }
    }

    // Runs after the checks, so actions queued this frame start updating in the same frame.
    actionList.Update(Time.deltaTime);
  }

  public void AddTask(TutorialTask task)
  {
    // Captured before enqueueing. Only a task added to an empty queue shows its content and slides
    // in here; later tasks are shown by RemoveTask when they reach the front.
    bool isEmpty = taskList.Count == 0;
    // Callbacks are registered as soon as a task is queued, even behind others; PlayerTutorialTask
    // ignores input until it is made current.
    task.AddTask();
    taskList.Enqueue(task);
    if (isEmpty)
    {
      ChangeTaskVisuals();
      actionList.Add(new ActionSystem.UIMove(textOnScreenPos, textOffScreenPos, tutorialTextRect, textMovingOnScreenControls.duration, 0, ActionSystem.ActionGroup.NoGroup, true, Easing.EaseType.EaseOutBack));
    }
  }

  /// <summary>
  /// These overloads only build a task and pass it to the main AddTask.
  /// </summary>
  public void AddTask(PlayerTutorialTaskControls controls)
  {
    PlayerTutorialTask task = new PlayerTutorialTask(controls);
    AddTask(task);
  }

  public void AddTask(TimedPromptTaskControls controls)
  {
    TimedPromptTask task = new TimedPromptTask(controls);
    AddTask(task);
  }

  public void AddTask(string text, float timer)
  {
    TimedPromptTask task = new TimedPromptTask(text, timer);
    AddTask(task);
  }

  public void RemoveTask()
  {
    // Queue.Dequeue throws on an empty queue, so this must only run while a task is queued.
    taskList.Dequeue().RemoveTask();
    waitingForTaskRemoval = false;
    actionList.Add(new ActionSystem.UIMove(textOffScreenPos, textOnScreenPos, tutorialTextRect, textMovingOffScreenControls.duration, 0, ActionSystem.ActionGroup.AllGroup, true, Easing.EaseType.EaseOutBack));
    // A zero-length change back to white undoes the green tint from the completion effects.
    actionList.Add(new ActionSystem.TextColorChange(Color.white, Color.white, tutorialTextBox, 0, 0, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.Linear));

    // If another task waits, its content and slide are queued after the outgoing slide.
    if (taskList.Count != 0)
    {
      ChangeTaskVisuals();
      actionList.Add(new ActionSystem.UIMove(textOnScreenPos, textOffScreenPos, tutorialTextRect, textMovingOnScreenControls.duration, 0, ActionSystem.ActionGroup.AllGroup, true, Easing.EaseType.EaseOutBack));
    }
  }

  public void RemoveTaskActions()
  {
    // Peek requires a non-empty queue. Tasks without playEffectsOnComplete go straight to
    // RemoveTask, and so does a call made while already waiting; LateUpdate checks
    // waitingForTaskRemoval first so this cannot happen from there.
    if (!waitingForTaskRemoval && taskList.Peek().playEffectsOnComplete)
    {
      waitingForTaskRemoval = true;
      // The timeline is a 0.5 s tint to green, a scale at 0 s and another after a 0.6 s delay, and
      // removal when the 1 s RemoveTaskAction completes.
      actionList.Add(new ActionSystem.TextColorChange(Color.white, Color.green, tutorialTextBox, 0.5f, 0f, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.SquareRoot));
      actionList.Add(new ActionSystem.UIScale(Vector3.one * 1.3f, Vector3.one, tutorialTextRect, 0.2f, 0f, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.SquareRoot));
      actionList.Add(new ActionSystem.UIScale(Vector3.one, Vector3.one * 1.3f, tutorialTextRect, 0.2f, 0.6f, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.SquareRoot));
      // It is added under AllGroup, the group ClearTaskList clears when a removal is pending.
      actionList.Add(new RemoveTaskAction(this, 1f, 0, ActionSystem.ActionGroup.AllGroup, true));
    }
    else
    {
      RemoveTask();
    }
  }

  public void ClearTaskList()
  {
    // Every queued task gets its RemoveTask, so input callbacks are dropped and task events fire.
    if (taskList.Count > 0)
    {
      if (!waitingForTaskRemoval)
      {
        actionList.Add(new ActionSystem.UIMove(textOffScreenPos, textOnScreenPos, tutorialTextRect, textMovingOffScreenControls.duration, 0, ActionSystem.ActionGroup.AllGroup, true, Easing.EaseType.EaseOutBack));
      while (taskList.Count > 0)
        {
          taskList.Dequeue().RemoveTask();
        }
      }
      else
      {
        // Clearing AllGroup takes out the pending RemoveTaskAction added under that group.
        // Otherwise it would later call RemoveTask, whose Dequeue throws on the emptied queue.
        actionList.ClearGroup(ActionSystem.ActionGroup.AllGroup);
        while (taskList.Count > 0)
        {
          taskList.Dequeue().RemoveTask();
        }
        // Reset so a task added later can start its own removal.
        waitingForTaskRemoval = false;
        // The cancelled removal would have turned the text white again; this does it once the
        // 0.5 s green tint has run.
        actionList.Add(new ActionSystem.TextColorChange(Color.white, Color.white, tutorialTextBox, 0, 0.5f, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.Linear));
      }
    }
  }

  public bool IsEmpty()
  {
    return taskList.Count == 0;
  }

  public void TriggerTutorial()
  {
    tutorialTriggered = true;
  }

  private void OnDestroy()
  {
    // Clearing on destroy still runs each task's RemoveTask, so no callbacks stay registered with
    // PlayerController.
    ClearTaskList();
  }

  void ChangeTaskVisuals()
  {
    // Reads the front task, so callers only call this while the queue holds at least one task.
    actionList.Add(new ActionSystem.ChangeText(taskList.Peek().GetFullText(), tutorialTextBox, 0f, 0f, ActionSystem.ActionGroup.AllGroup, true, Easing.EaseType.Linear));
    if (taskList.Peek().picture != null)
    {
      actionList.Add(new ActionSystem.ChangeImage(taskList.Peek().picture, TutorialImage, 0f, 0f, ActionSystem.ActionGroup.AllGroup, true, Easing.EaseType.Linear));
    }
    else
    {
      actionList.Add(new ActionSystem.ChangeImage(defaultSprite, TutorialImage, 0f, 0f, ActionSystem.ActionGroup.AllGroup, true, Easing.EaseType.Linear));
    }
  }


}

/// <summary>
/// A queued action that calls the manager's RemoveTask and returns true once PercentDone reaches 1;
/// before that, Execute returns false.
/// </summary>
public class RemoveTaskAction : ActionSystem.Action
{
  private TutorialTaskManager _manager;

  public RemoveTaskAction(TutorialTaskManager manager, float duration, float delay = 0, ActionSystem.ActionGroup group = ActionSystem.ActionGroup.NoGroup, bool block = false) : base(duration, delay, group, block)
  {
    _manager = manager;
  }

  public override bool Execute(float dt)
  {
    if (PercentDone >= 1f)
    {
      _manager.RemoveTask();
      return true;
    }
    return false;
  }
}


/// <summary>
/// Base prompt: holds the text, picture and completion flag; subclasses decide when
/// hasBeenCompleted becomes true.
/// </summary>
public class TutorialTask
{
  private string taskText = "TASK TEXT NOT ASSIGNED";
  protected bool isCurrent;
  protected bool hasBeenCompleted;
  public bool playEffectsOnComplete;
  public Sprite picture;

  public TutorialTask(string text, Sprite pic = null)
  {
    taskText = text;
    hasBeenCompleted = false;
    isCurrent = false;
    playEffectsOnComplete = false;
    picture = pic;
  }

  // For tasks that need extra preparations to run 
  public virtual void AddTask()
  { }
  // For Tasks that need to stay on the screen until a certain condition is met
  public virtual void UpdateTask(float dt)
  { }

  // Tasks that finish need to remove callbacks
  public virtual void RemoveTask()
  { }

  public void SetCurrent()
  {
    isCurrent = true;
  }

  /// <summary>
  /// Replaces the first {value} with a TextMesh Pro sprite tag from the gamepad or keyboard atlas.
  /// Without a gamepad, "Press {3}" becomes "Press &lt;sprite="Keyboard_sheet_tiled" index=3&gt;".
  /// </summary>
  string ParseText(string text)
  {
    string atlasName = "EmojiOne";
    if (Gamepad.current != null)
    {
      atlasName = "Xbox_sheet_tiled";
    }
    else
    {
      atlasName = "Keyboard_sheet_tiled";
    }
    // GetFullText only calls this when a { is present, so index is never -1 here.
    int index = text.IndexOf("{");
    // The closing brace is looked for after the opening one, so a } earlier in the text is kept.
    int indexEnd = text.IndexOf("}", index);
    int difference = (indexEnd - index);
    // No } after the { leaves text unchanged.
    if (indexEnd - index <= 0)
    {
      return text;
    }
    // The text strictly between the braces is taken: with { at 6 and } at 8, difference is 2,
    // giving one character at 7.
    string value = text.Substring(index + 1, difference - 1);
    text = text.Remove(index, (indexEnd - index) + 1);
    string result = "<sprite=\"" + atlasName + "\" index=" + value + ">";


    text = text.Insert(index, result);
    return text;
  }

  public string GetFullText()
  {
    string text = taskText;
    // Repeats until no { with a } after it is left, one placeholder per pass.
    while (text.Contains('{') && text.IndexOf('}', text.IndexOf('{')) != -1)
    {
      text = ParseText(text);
    }
    return text;
  }


  public bool checkHasBeenCompleted()
  {
    return hasBeenCompleted;
  }
}

/// <summary>
/// Inspector-editable settings for a PlayerTutorialTask; ct, at and action pick the input watched
/// in PlayerController.
/// </summary>
[System.Serializable]
public class PlayerTutorialTaskControls
{
  public string text;
  public PlayerController.ControlType ct;
  public PlayerController.ActionType at;
  public string action;
  public bool playAnimation;
  public Sprite image;
  public UnityEngine.Events.UnityEvent _Event;

  public PlayerTutorialTaskControls(string t, PlayerController.ControlType cType, PlayerController.ActionType aType, string act, bool playEffect = false, Sprite sprite = null, UnityEngine.Events.UnityEvent e = null)
  {
    text = t;
    ct = cType;
    at = aType;
    action = act;
    playAnimation = playEffect;
    image = sprite;
    _Event = e;
  }
}

public class TutorialTaskSender : MonoBehaviour
{
  [SerializeField]
  List<PlayerTutorialTaskControls> playerTaskControls = new List<PlayerTutorialTaskControls>();

  private bool hasBeenSent = false;

  public void SendTasksToManager()
  {
    // Sends its tasks only once however many times it is called, and only to a task manager.
    TutorialTaskManager manager = FindObjectOfType<TutorialTaskManager>();
    if (!hasBeenSent && manager)
    {
      hasBeenSent = true;
      foreach (PlayerTutorialTaskControls controls in playerTaskControls)
      {
        PlayerTutorialTask task = new PlayerTutorialTask(controls);
        manager.AddTask(task);
      }
    }
  }
}

public class PlayerTutorialTask : TutorialTask
{

  PlayerController.ControlType taskControlType;
  PlayerController.ActionType taskActionType;
  string taskAction;

  UnityEngine.Events.UnityEvent _event;

  public PlayerTutorialTask(string text, PlayerController.ControlType ct, PlayerController.ActionType at, string action, Sprite sprite = null) : base(text, sprite)
  {
    taskControlType = ct;
    taskActionType = at;
    taskAction = action;
    // This constructor always plays effects on completion; the controls constructor takes that
    // choice from playAnimation.
    playEffectsOnComplete = true;
  }

  public PlayerTutorialTask(PlayerTutorialTaskControls controls) : base(controls.text, controls.image)
  {
    taskControlType = controls.ct;
    taskActionType = controls.at;
    taskAction = controls.action;
    playEffectsOnComplete = controls.playAnimation;
    _event = controls._Event;
  }

  void CompleteTask(UnityEngine.InputSystem.InputAction.CallbackContext c)
  {
    // Only counts while current, so input given while the task waits in the queue does not
    // complete it early.
    if (isCurrent)
    {
      hasBeenCompleted = true;
    }
  }

  public override void AddTask()
  {
    // RemoveTask passes the same arguments and method, so each registration here is matched when
    // the task leaves the queue.
    PlayerController.Instance.AddCallback(taskControlType, taskActionType, taskAction, CompleteTask);
  }

  public override void RemoveTask()
  {
    PlayerController.Instance.RemoveCallback(taskControlType, taskActionType, taskAction, CompleteTask);
    // The event fires on every removal, whether the task was completed or the list was cleared.
    _event?.Invoke();
  }
}

[System.Serializable]
public class TimedPromptTask : TutorialTask
{
  float dur;

  public TimedPromptTask(string text, float duration, Sprite sprite = null) : base(text, sprite)
  {
    dur = duration;
  }

  public TimedPromptTask(TimedPromptTaskControls controls) : base(controls.text, controls.PromptImage)
  {
    dur = controls.duration;
  }


  public override void UpdateTask(float dt)
  {
    // Counts down only on frames when UpdateTask is called; a 3 s prompt completes after 3 s of
    // such frames.
    dur -= dt;

    if (dur <= 0)
    {
      hasBeenCompleted = true;
    }
  }
}


[System.Serializable]
public class TimedPromptTaskControls
{
  public string text;

  public float duration;
  public Sprite PromptImage;
}
