/*
 * Initialized is a fixed false, so every caller that checks it takes the uninitialized path.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
    public static bool Initialized
    {
        get
        {
            return false;
        }
    }
}
