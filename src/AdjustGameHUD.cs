/*
 * Fades this object's CanvasGroup in from fully transparent and blocks the menu "back" and game
 * "pause" controls meanwhile, with Update advancing the fade each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdjustGameHUD : MonoBehaviour
{
    private CanvasGroup cg;
    private ActionSystem.ActionList actionList = new ActionSystem.ActionList();
    [SerializeField]
    private float fadeTime = 1.0f;
    [SerializeField]
    private float fadeDel = 0.5f;
    private void Start()
    {
        cg = gameObject.GetComponent<CanvasGroup>();
        cg.alpha = 0.0f;

        actionList.Add(new ActionSystem.Fade(1, cg, fadeTime, fadeDel));
        var pc = PlayerController.Instance;
        // Both blocks last fadeTime + fadeDel, the same duration and delay given to the fade,
        // which is 1.5 s with the defaults.
        pc.DisableControl(PlayerController.ControlType.Menu, "back", fadeTime + fadeDel);
        pc.DisableControl(PlayerController.ControlType.Game, "pause", fadeTime + fadeDel);

    }

    // Update is called once per frame
    void Update()
    {
        actionList.Update(Time.deltaTime);

    }
}
