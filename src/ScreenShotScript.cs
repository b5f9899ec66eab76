using UnityEngine;

/// <summary>
/// Holds no behaviour; Update is empty.
/// </summary>
public class ScreenShotScript : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
    }
}
