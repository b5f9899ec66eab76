/*
 * Fades an image to opaque over maxDur after Activate, then calls pause.LoadCredits and makes the
 * image transparent white on the next Update.
 */
using UnityEngine;
using UnityEngine.UI;
public class CreditsWhiteOut : MonoBehaviour
{
    [SerializeField]
    float maxDur = 0.2f;
    float duration;
    [SerializeField]
    PauseSystem pause;
    [SerializeField]
    Image image;
    bool lateUpdate = false;
    void Start()
    {
        
    }


    public void Activate()
    {
        // Ignored while a fade is running.
        if(duration <= 0)
        {
            duration = maxDur;
        }
    }
    // Update is called once per frame
    void Update()
    {
        if(lateUpdate)
        {
            image.color = new Color(1, 1, 1, 0);
            lateUpdate = false;

        }

        if(duration > 0)
        {
            duration -= Time.deltaTime;
            Color newColor = image.color;
            // With maxDur 0.2, 0.1 seconds in gives alpha 0.5.
            newColor.a = 1-(duration/maxDur);
            image.color = newColor;
            if(duration <= 0)
            {
                pause.LoadCredits();
                lateUpdate = true;
            }
        }
    }
}
