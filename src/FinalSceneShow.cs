/*
 * Drives the finale through the static BeginCameraMovements. It fades the level theme from its
 * current source volume to 0 over zoomOutTime, zooms the virtual camera in and then out, and fades
 * in a white image. All steps are actions on one ActionList ticked each frame.
 */
using UnityEngine;
using ActionSystem;
using ActionSystem.Finale;
using Cinemachine;
using UnityEngine.UI;

public class FinalSceneShow : MonoBehaviour
{
    [SerializeField] CinemachineVirtualCamera cam;
    [Header("Zoom Timers")]
    [SerializeField] float zoomOutTime = 6;
    [SerializeField] float zooomInTime = 0.3f;
    [SerializeField] float zoomIn;
    [SerializeField] float zoomOut;

    ActionList actionList;
    [SerializeField] Image whiteBG;

    /// <summary>
    /// Reads the most recently awakened instance, so a FinalSceneShow has to exist before this is
    /// read.
    /// </summary>
    public static bool IsFinale { get { return instance.inFinale; } }
    bool inFinale = false;

    static FinalSceneShow instance;

    void Awake()
    {
        instance = this;
        actionList = new ActionList();
    }

    void Start()
    {
    }
    
    void Update()
    {
        // Dividing the scaled delta by timeScale gives real elapsed time: at timeScale 0.5, a
        // delta of 0.01 becomes 0.02. The 0.001 floor avoids dividing by zero.
        actionList.Update(Time.deltaTime / Mathf.Max(Time.timeScale, 0.001f));
    }

    public static void BeginCameraMovements()
    {
        instance.actionList.Add(new MusicFadeout(AudioManager.Instance.GetAudioSourceLevel("Level Theme"), 0, "Level Theme", 
            instance.zoomOutTime));
        instance.inFinale = true;
        instance.actionList.Add(new CameraZoomAction(instance.cam, instance.zoomIn, instance.zooomInTime, 0, 
            ActionGroup.IdleAnimation, true));
        instance.actionList.Add(new CameraZoomAction(instance.cam, instance.zoomOut, instance.zoomOutTime, 0, ActionGroup.IdleAnimation));
        FadeOut(4, 3);
    }

    /// <summary>
    /// Fades whiteBG from transparent white to opaque white over duration, after delay.
    /// </summary>
    public static void FadeOut(float duration, float delay)
    {
        instance.actionList.Add(new ShiftImage(new Color(1,1,1, 0), Color.white, instance.whiteBG, duration, delay, 
            ActionGroup.IdleAnimation, true));
    }
}
