using UnityEngine;

/// <summary>
/// Class for all ground physics of the game
/// </summary>
public class GroundProperties : MonoBehaviour
{
    public float SwimHeight;
}
