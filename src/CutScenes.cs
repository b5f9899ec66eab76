using UnityEngine;
using Cinemachine;
using AI.Flocking;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem;

public class CutScenes : MonoBehaviour
{
    [Header("Cutscene camera")]
    public CinemachineVirtualCamera cutsceneVC;
    private CinemachineVirtualCamera mainVC;

    public AudioClip[] audioClips;

    private AudioSource audioSource;

    public float cameraSideOffset;
    public float cameraFwOffset;

    private Vector3 targetForwardSmoothed = Vector3.zero;

    private CutSceneUI cutsceneUI;
    private Enemy ttf;
    private Enemy targetToFollow {
        set { ttf = value; }
        get { return ttf; }
    }
    private GameObject UIBlock;
    private GameObject playerGO;
    private BoidManager boidManager;
    private Animator ani;
    private bool thisIsPlaying;
    private bool played;
    private int clipIndex = 0;
    private string enemyType; //Track the type of enemy (trigger number) to determine which texts popup

    private PauseSystem pauseSystem;

    void Awake()
    {
        // The main virtual camera is expected to be a sibling of Camera.main, under the same
        // parent.
        mainVC = Camera.main.transform.parent.GetComponentInChildren<CinemachineVirtualCamera>();
        audioSource = gameObject.GetComponent<AudioSource>();
        playerGO = GameObject.Find("krill_model_new");
        boidManager = GameObject.Find("Kroid Spawner").GetComponent<BoidManager>();
        UIBlock = CutSceneUI.Instance.uiBlock;
        cutsceneUI = CutSceneUI.Instance;
        ani = GetComponent<Animator>();
        pauseSystem = PauseSystem.instance.GetComponentInChildren<PauseSystem>();
    }

    void Update()
    {
        if (thisIsPlaying) {
            // A new press of any key or face or start button ends the cutscene and restores the time
            // scale, HUD, player and flock.
            if (Input.anyKeyDown ||
                (Gamepad.current != null && (Gamepad.current.buttonNorth.wasPressedThisFrame || Gamepad.current.buttonSouth.wasPressedThisFrame
                                             || Gamepad.current.buttonEast.wasPressedThisFrame || Gamepad.current.buttonWest.wasPressedThisFrame
                                             || Gamepad.current.startButton.wasPressedThisFrame))
               ) {
                Time.timeScale = 1.0f;
                if (UIBlock)
                    UIBlock.SetActive(true);
                if (playerGO && boidManager) {
                    playerGO.SetActive(true);
                    boidManager.SetBoidVisibility(true);
                }
                pauseSystem.SetPauseCutscene(false);
                thisIsPlaying = false;
                if (targetToFollow)
                    targetToFollow.StopLookAt();
                targetToFollow = null;
                cutsceneUI.HideChildren();
            }
        }


        if (targetToFollow) {
            Vector3 rawForward = Vector3.ProjectOnPlane(targetToFollow.transform.forward, Vector3.up);

            // Smooth the forward vector slowly
            targetForwardSmoothed = Vector3.Slerp(targetForwardSmoothed, rawForward, Time.deltaTime * 2f);

            // Following is skipped when the enemy faces almost straight up or down, because the
            // flattened forward is then near zero.
            if (rawForward.sqrMagnitude > 0.001f) {
                Vector3 targetPos = targetToFollow.transform.position
                                    + targetForwardSmoothed * cameraFwOffset
                                    + targetToFollow.transform.right * cameraSideOffset;

                // Smooth transition between previous and current target positions
                cutsceneVC.transform.position = Vector3.Lerp(cutsceneVC.transform.position, targetPos, Time.deltaTime * 3f);
                cutsceneVC.LookAt = targetToFollow.transform;
            }
        }
    }


    public bool AlreadyPlayed()
    {
        return played;
    }

    /// <summary>
    /// Marking the scene as played here is what lets AlreadyPlayed stop it from triggering twice.
    /// </summary>
    public void PlayCutScene(Enemy enemyToFollow, string enemy)
    {
        played = true;
        enemyType = enemy;
        targetToFollow = enemyToFollow;
        ani.SetTrigger("OnPlayCutScene");
    }

    public void PauseScene()
    {
        // This and the other guarded methods run from the animation, so they do nothing once the
        // player has skipped the cutscene.
        if (!pauseSystem.CutScenePlaying())
            return;
        // Once all boss' dialoge and text appearance finished playing, "pause" game to blur and giving more time for player to read them. Will be unpaused on click
        Time.timeScale = 0.0f;
    }

    public void SetCutScenePlaying()
    {
        pauseSystem.SetPauseCutscene(true);
        thisIsPlaying = true;
    }

    public void OpenScenePanel()
    {
        if (!pauseSystem.CutScenePlaying())
            return;
        //Controlling Boss' visual appearance and UI HUD appearance
        if (cutsceneUI) {
            cutsceneUI.ShowChildren();
            cutsceneUI.SetCutsceneTexts(enemyType);
        }
    }

    public void PlayHUDOff()
    {
        if (playerGO && boidManager) {
            playerGO.SetActive(false);
            boidManager.SetBoidVisibility(false);
        }
        if (UIBlock)
            UIBlock.SetActive(false);
    }

    public void PlaySequentialClips()
    {
        if (!pauseSystem.CutScenePlaying())
            return;
        if (audioClips.Length == 0)
        {
            Debug.LogWarning("No audio clips assigned to MultiClipPlayer!");
            return;
        }

        if (clipIndex >= audioClips.Length)
        {
            Debug.Log("All audio clips have already played.");
            return;
        }

        audioSource.clip = audioClips[clipIndex];
        // Play and PlayScheduled both run on the same clip.
        audioSource.Play(); //this should play the audio once with no audible click
        audioSource.clip.LoadAudioData(); // sometimes Unity doesnt load the clip, lets force it
        audioSource.PlayScheduled(AudioSettings.dspTime);

        // The coroutine waits in scaled time, so while PauseScene holds timeScale at 0 the next
        // clip does not start.
        StartCoroutine(ClipFinished(audioSource.clip.length));
    }

    private IEnumerator ClipFinished(float clipLength)
    {
        // Wait until the current clip finishes playing
        yield return new WaitForSeconds(clipLength);

        // Move to the next clip
        clipIndex++;

        // Play the next clip in the sequence
        PlaySequentialClips();
    }
}
