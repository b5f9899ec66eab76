/*
 * One pooled after-image that jumps to a given pose and fades its material from a color toward
 * black over a set duration, driven by its own ActionList.
 */
using ActionSystem;
using static Easing;
using UnityEngine;

public class KrillAfterImage : MonoBehaviour
{
    [SerializeField] private Material material;
    [SerializeField] private float maxAlpha = 0.7f;
    private ActionList actionList;

    // Start is called before the first frame update
    void Start()
    {
        // Renderer.material gives this instance its own material copy, so fading one image leaves
        // the others unchanged.
        material = GetComponentInChildren<Renderer>().material;
        actionList = new ActionList();
    }

    // Update is called once per frame
    void Update()
    {
        if (actionList != null) actionList.Update(Time.deltaTime);
    }

    public void PlayAt(Vector3 position, Quaternion direction, float duration, Color color)
    {
        transform.position = position;
        transform.rotation = direction;
        // Clearing drops any fade still running when the image is reused.
        actionList.Clear();
        actionList.Add(new ShiftColor(color, Color.black, maxAlpha, 0f, material, duration, 0f, ActionGroup.NoGroup, false, EaseType.Linear));
    }
}
