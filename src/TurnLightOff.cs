using UnityEngine;

public class TurnLightOff : MonoBehaviour
{
    void Start()
    {
        // Keeps the light in the scene for editing but has it off while playing.
        Light debugLight = GetComponent<Light>();
        if (debugLight != null )
        {
            debugLight.enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
