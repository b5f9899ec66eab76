/*
 * Shows a string with a slam animation: a start scale, a three-phase shake, then an end scale, all
 * queued on one action list that Update advances each frame. Each TextSlam call clears the queue
 * first. Update also recolours the text every frame, cycling the hue in rainbow mode or applying
 * the stored solid colour. TextSlamSettings holds the scales, durations and easing, and it builds
 * each phase with the summed durations of earlier phases as its last timing argument.
 */
using ActionSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UIElements;

public class TextSlamManager : MonoBehaviour
{
    public GameObject textGameObject;
    public TextMeshProUGUI tmpText;
    public TextSlamSettings Settings;
    private ActionList _actionList;
    private textSlamColorMode _colorMode = textSlamColorMode.Rainbow;
    private Color textColor = Color.white;
    public enum textSlamColorMode { Solid, Rainbow }
    // Start is called before the first frame update
    void Start()
    {
        _actionList = new ActionList();
    }

    // Update is called once per frame
    void Update()
    {
        _actionList.Update(Time.deltaTime);

        if (_colorMode == textSlamColorMode.Rainbow)
        {
            // PingPong over Time.time sweeps the hue from 0 to 1 and back every two seconds at
            // full saturation and value, e.g. at t = 1.5 the hue is 0.5.
            tmpText.color = Color.HSVToRGB(Mathf.PingPong(Time.time, 1), 1, 1);
        }
        else tmpText.color = textColor;


    }

    /// <summary>
    /// Leaves the colour mode and colour from the last call unchanged, so a plain slam that follows
    /// a solid-coloured one stays solid.
    /// </summary>
    public void TextSlam(string text)
    {
        // Clearing first makes a new slam replace one still running instead of queuing behind it.
        _actionList.Clear();

        tmpText.text = text;
        _actionList.Add(Settings.GetStartSlamAction(textGameObject));
        _actionList.Add(Settings.GetShakeRampAction(textGameObject));
        _actionList.Add(Settings.GetShakeAction(textGameObject));
        _actionList.Add(Settings.GetShakeDampAction(textGameObject));
        _actionList.Add(Settings.GetEndSlamAction(textGameObject));
    }

    /// <summary>
    /// Stores the colour and mode, then queues the same five actions as the plain overload. The
    /// colour only shows when mode is Solid.
    /// </summary>
    public void TextSlam(string text, Color color, textSlamColorMode mode = textSlamColorMode.Rainbow)
    {
        _colorMode = mode;
        textColor = color;
        
        _actionList.Clear();

        tmpText.text = text;
        _actionList.Add(Settings.GetStartSlamAction(textGameObject));
        _actionList.Add(Settings.GetShakeRampAction(textGameObject));
        _actionList.Add(Settings.GetShakeAction(textGameObject));
        _actionList.Add(Settings.GetShakeDampAction(textGameObject));
        _actionList.Add(Settings.GetEndSlamAction(textGameObject));
    }
}

[System.Serializable]
public class TextSlamSettings
{
    /// <summary>
    /// The scale the text will end the slam at. 
    /// </summary>
    public Vector3 largeScale;

    /// <summary>
    /// The scale the text will start the slam at. Zero is invisible. 
    /// </summary>
    public Vector3 smallScale = Vector3.zero;

    /// <summary>
    /// The Scale the text will momentarily stop at after slamming.
    /// </summary>
    public Vector3 mediumScale;

    public float startDur;
    public float restDur;
    public float endDur;

    public Easing.EaseType startSlamEaseType;
    public Easing.EaseType endSlamEaseType;

    [Space(5)]
    [Header("Text Shake Setting")]
    public float shakeAmp;
    public float shakeRampDur;
    public float shakeDur;
    public float shakeDampDur;

    public UIAction GetStartSlamAction(GameObject textObject)
    {
        return new UIScale(mediumScale, largeScale, textObject, startDur, 0, ActionGroup.NoGroup, false, startSlamEaseType);
    }

    public UIAction GetEndSlamAction(GameObject textObject)
    {
        // Its last timing argument is restDur + startDur, e.g. a 0.2 start and 0.5 rest give 0.7,
        // while the start slam gets 0.
        return new UIScale(smallScale, mediumScale, textObject, endDur, restDur + startDur, ActionGroup.NoGroup , false, endSlamEaseType);
    }

    public UIAction GetShakeRampAction(GameObject textObject)
    {
        // textObject must carry a RectTransform, which GetComponent fetches again for each shake
        // phase built.
        return new UIShakeRamp(shakeAmp, textObject.GetComponent<RectTransform>(), shakeRampDur, 0);
    }

    public UIShake GetShakeAction(GameObject textObject)
    {
        return new UIShake(shakeAmp, textObject.GetComponent<RectTransform>(), shakeDur, shakeRampDur);
    }

    public UIAction GetShakeDampAction(GameObject textObject)
    {
        return new UIShakeDamp(shakeAmp, textObject.GetComponent<RectTransform>(), shakeDampDur, shakeRampDur + shakeDur);
    }
}
