using UnityEngine;

/// <summary>
/// Checkpoint flag that rises and restores the player's health when reached
/// </summary>
public class CheckpointFlag : MonoBehaviour
{
    private ActionSystem.ActionList actionList;
    /// <summary>
    /// Indicates if the checkpoint has already been reached
    /// </summary>
    private bool isSet;
    /// <summary>
    /// Position the flag rises to
    /// </summary>
    [SerializeField] Transform flagUpPosition;
    /// <summary>
    /// Flag object that is raised
    /// </summary>
    [SerializeField] GameObject flag;

    private void Awake()
    {
        // Created in Awake so a trigger before Start still has a list to add to.
        actionList = new ActionSystem.ActionList();
    }

    // Update is called once per frame
    void Update()
    {
        if (actionList != null)
        {
            actionList.Update(Time.deltaTime);
        }
        
    }
    private void OnTriggerEnter(Collider other)
    {
        // The flag triggers only once; later touches neither move it nor heal.
        if (isSet)
            return;

        //if player is at flag, then raise the flag and restore health
        if(other.gameObject.GetComponent<Player>() != null)
        {
            actionList.Add(new ActionSystem.Move(flagUpPosition.position, flag, 0.5f, 0f, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.Linear));
            isSet = true;
            // The player heals by 100 on the first touch.
            other.gameObject.GetComponent<Player>().OnHealthChange(100);
        }
    }
}
