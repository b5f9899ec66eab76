/*
 * Plays a splash sequence: the logo fades in and out, then a controller prompt fades in and out,
 * then the menu scene group loads. Both stages are queued on one ActionList advanced in Update,
 * and each stage ends with a Call action that starts the next. A button press while the logo shows
 * clears the queue, hides the logo and jumps to the prompt. A press during the prompt loads the
 * menu at once. The press listener is disposed in OnDestroy.
 */
using ActionSystem;
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.OnScreen;
using UnityEngine.InputSystem.Utilities;
using static UnityEngine.InputSystem.InputAction;

public class SplashScreen : MonoBehaviour
{
    [SerializeField] private SceneGroup menu;
    [SerializeField] private SpriteRenderer logo;
    [SerializeField] private CanvasGroup controllerPrompt;

    [SerializeField] private float fadeInOutTime = 1f;
    [SerializeField] private float holdTime = 2f;

    private IDisposable onAnyPress;
    private ActionList al = new ActionList();

    private bool inControllerPrompt;

    // Start is called before the first frame update
    void Start()
    {
        // The logo starts fully transparent so the first fade brings it in.
        logo.color = new Color(1f,1f,1f,0f);
        onAnyPress = InputSystem.onAnyButtonPress.Call((InputControl _) =>
        {
            if (!inControllerPrompt)
            {
                al.Clear();
                logo.color = new Color(1f, 1f, 1f, 0f);
                StartControllerPrompt();
            }
            else
            {
                SwitchScene();
            }
        });
        al.Add(new Fade(1f, logo, fadeInOutTime, 0, ActionGroup.NoGroup, true));
        al.Add(new Fade(0f, logo, fadeInOutTime, holdTime, ActionGroup.NoGroup, true));
        al.Add(new Call(StartControllerPrompt));

    }

    private void OnDestroy()
    {
        onAnyPress.Dispose();
    }

    private void StartControllerPrompt()
    {
        inControllerPrompt = true;
        al.Add(new Fade(1f, controllerPrompt, fadeInOutTime, 0f, ActionGroup.NoGroup, true));
        al.Add(new Fade(0f, controllerPrompt, fadeInOutTime, holdTime, ActionGroup.NoGroup, true));
        al.Add(new Call(SwitchScene));
    }

    private void SwitchScene()
    {
        menu.LoadScenes();
    }

    // Update is called once per frame
    void Update()
    {
        al.Update(Time.deltaTime);
    }
}
