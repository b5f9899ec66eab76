/*
 * Publishes the CameraBrain that woke most recently as the static Instance.
 */
using UnityEngine;

public class CameraBrain : MonoBehaviour
{
    public static CameraBrain Instance { get; private set; }
    private void Awake()
    {
        Instance = this;
    }
}
