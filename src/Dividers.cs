using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Basic game object that represents dividers to obstruct the path of the player
/// </summary>
public class Dividers : MonoBehaviour
{
    [SerializeField] private float riseHeight = 10f; // The desired rise height
    [SerializeField] private float riseSpeed = 0.5f; // Speed at which to rise
    [SerializeField] private GameObject[] dividerObjects; // Array of divider objects to apply the rise action
    /// <summary>
    /// Initial position of the dividers
    /// </summary>
    private Vector3[] initialPositions; // Store initial positions of dividers
    /// <summary>
    /// List of actions in the games
    /// </summary>
    private ActionSystem.ActionList actionList; // Initialize Action List

    /// <summary>
    /// Start is called when the dividers are first created
    /// </summary>
    void Start()
    {
        // Initial positions are captured before hiding, so Reset returns each divider to its scene
        // position.
        actionList = new ActionSystem.ActionList();
        initialPositions = new Vector3[dividerObjects.Length];

        // Store initial positions of the dividers
        for (int i = 0; i < dividerObjects.Length; i++)
        {
            initialPositions[i] = dividerObjects[i].transform.position;
        }

        Hide(); // Hide the dividers
    }
    /// <summary>
    /// Function that raises dividers
    /// </summary>
    public void Rise()
    {
        foreach (GameObject dividerObject in dividerObjects)
        {
            // Add a move action to each divider with the specified direction, distance, and speed
            actionList.Add(new ActionSystem.Move(Vector3.up, riseHeight, dividerObject, riseSpeed, 0f, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.Linear));
        }
    }

    /// <summary>
    /// Shows the dividers on screen
    /// </summary>
    public void Show()
    {
        foreach (GameObject dividerObject in dividerObjects)
        {
            dividerObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hides the dividers from sight on screen
    /// </summary>
    public void Hide()
    {
        foreach (GameObject dividerObject in dividerObjects)
        {
            dividerObject.SetActive(false);
        }
    }

    /// <summary>
    /// Makes the dividers fall through the ground
    /// </summary>
    public void Fall()
    {
        foreach (GameObject dividerObject in dividerObjects)
        {
            // Add a move action to each divider with the specified direction, distance, and speed
            actionList.Add(new ActionSystem.Move(Vector3.down, riseHeight, dividerObject, riseSpeed, 0f, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.Linear));
            // The collider is disabled at once, so the player can pass while the divider is still
            // sinking.
            dividerObject.GetComponentInChildren<Collider>().enabled = false;
        }
    }
    /// <summary>
    /// Resets the dividers back to its initial position
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < dividerObjects.Length; i++)
        {
            // Reset puts positions back and re-enables the colliders turned off by Fall.
            dividerObjects[i].transform.position = initialPositions[i];
            dividerObjects[i].GetComponentInChildren<Collider>().enabled = true;
        }
        Hide();
    }
    void Update()
    {
        actionList.Update(Time.deltaTime);
    }
}
