/*
 * Pulses a UI element's scale between minSize and MaxSize at the rate set by Speed. The pulse is
 * multiplied by a factor that grows from 0 to 1 over growTime seconds after the element is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScalePluseEffect : MonoBehaviour
{
    [SerializeField] private float growTime = 0.3f;

    private RectTransform _rectTransform;

    public float Speed;

    public float minSize;

    public float MaxSize;

    private float timer;

    // Start is called before the first frame update
    void Start()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    private void Update()
    {
        timer += Time.deltaTime;
        // Lerp clamps at 1, so the pulse is at full size after growTime; e.g. 0.15 s into the
        // default 0.3 s it is scaled by half.
        float timeRatio = Mathf.Lerp(0, 1, timer / growTime);
        _rectTransform.localScale = Vector3.one * (Mathf.Lerp(minSize, MaxSize, Mathf.PingPong(Time.time * Speed, 1)) * timeRatio);
    }

    private void OnDisable()
    {
        // Resetting on disable replays the grow-in each time the element is enabled again.
        timer = 0;
    }
}
