using UnityEngine;
using UnityEngine.Rendering;
using TMPro;
using JetBrains.Annotations;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.Playables;
using UnityEngine.Video;

public class CreditsController : MonoBehaviour
{
    private ActionSystem.ActionList actionList;
    
    //timer change scenes
    [SerializeField]
    private ChangeSceneOnTimer timerScript;
    [SerializeField]
    private AudioSource endTheme;
    [SerializeField]
    private TextMeshProUGUI[] textToAppear;
    [SerializeField]
    private GameObject credits;
    [SerializeField]
    private GameObject krillionText;
    [SerializeField]
    private GameObject canvasRef;
    [SerializeField]
    private PlayableDirector directorRef;
    [SerializeField]
    private VideoPlayer videoRef;
    private PauseSystem pauseRef;

    public float delay = 0.5f;

    public float[] appearDurations;
    public float[] appearDelay;
    public float creditShowDuration = 220; //220s
    private float skipWait = 3.5f; //seconds

    private void Awake()
    {
        actionList = new ActionSystem.ActionList();
        pauseRef = GameObject.Find("Canvas")?.GetComponentInChildren<PauseSystem>();
    }
    

    System.IDisposable onAnyPress;
    private MainMenuController mmc;
    // Start is called before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        mmc = FindObjectOfType<MainMenuController>();
        for(int t=0; t<textToAppear.Length; t++)
        {
            // Each text fades in with its own duration and delay; both arrays must be at least as
            // long as textToAppear.
            actionList.Add(new ActionSystem.TextColorChange(Color.clear, Color.white, textToAppear[t].gameObject,
                appearDurations[t], appearDelay[t], ActionSystem.ActionGroup.IdleAnimation, true));
        }

        //the position it starts its in
        actionList.Add(new ActionSystem.ParentFor(credits, krillionText, 50, delay,ActionSystem.ActionGroup.IdleAnimation));
        actionList.Add(new ActionSystem.EnableFor(credits, creditShowDuration, 0, ActionSystem.ActionGroup.IdleAnimation));
        
        // pause skip
        onAnyPress = InputSystem.onAnyButtonPress.Call(_ =>
        {
            // Presses during the first skipWait seconds are ignored so the credits cannot be
            // skipped by accident.
            if (skipWait > 0)
            {
                return;
            }
            MainMenuController.Instance.canInteract = false;
            pauseRef.ReturnMainMenu();
        });
    }

    void OnDestroy()
    {
        // Unsubscribes the any-button listener so it cannot fire after this object is gone.
        onAnyPress.Dispose();
    }

    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            timerScript.canChange = true;
            credits.GetComponent<Animator>().speed = 1;
            Time.timeScale = 1;
            // The director is resumed only after the start delay has run out, so focus regained
            // early does not start it too soon.
            if (delay <= 0)
            {
                directorRef.Play();
            }
            videoRef.Play();
        }
        else
        {
            timerScript.canChange = false;
            credits.GetComponent<Animator>().speed = 0;
            // Losing focus freezes time, animation, timeline and video together.
            Time.timeScale = 0;
            directorRef.Pause();
            videoRef.Pause();
        }
    }


    // Update is called once per frame
    void Update()
    {
        actionList.Update(Time.deltaTime);

        //plays the script at start normally or upon unpausing through alt tab and vice versa
        
            if (Time.timeScale > 0) {
                delay -= Time.deltaTime; }

        // Returns to the menu once the video has reached its end; its length reads 0 until the
        // video is prepared.
        if (videoRef.length > 0 && videoRef.time >= videoRef.length)
        {
            pauseRef.ReturnMainMenu();
        }

        if(skipWait > 0)
            skipWait -= Time.deltaTime;
    }
}
