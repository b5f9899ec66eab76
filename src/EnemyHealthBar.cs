/*
 * World-space health bar that follows a target and faces the main camera. UpdateHealthBar sets the
 * fill at once and animates a trailing loss highlight toward it, showing the bar's first child for
 * showTime seconds. Update hides that child once the timer runs out, and the bar destroys itself
 * when the fill reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyHealthBar : MonoBehaviour
{
    Camera cam;

    [SerializeField]
    private Image slide = null;
    [SerializeField]
    private Image lossHighlight = null;
    public Transform target;
    public Vector3 offset;

    private float timer;
    private float lastHealth;
    private float lossHealthAmount;

    private ActionSystem.ActionList actionList;

    void Start()
    {
        actionList = new();
        cam = Camera.main;
    }

    public bool isInWorld = true;

    // UPDATING HEALTH BAR
    public void UpdateHealthBar(float curr, float max, float showTime)
    {
        // A lastHealth of zero is treated as the first update, so the highlight starts full.
        if (lastHealth == 0)
        {
            lastHealth = max;
            lossHighlight.fillAmount = 1;
        }

        transform.GetChild(0).gameObject.SetActive(true);
        slide.fillAmount = curr / max;

        lossHealthAmount = lastHealth;
        lastHealth = curr;

        if (actionList != null)
        {
            actionList.Clear();
            // From 100 to 70 of 100, the slide jumps to 0.7 while the highlight eases there over
            // 0.3 s after 0.2 s.
            actionList.Add(new ActionSystem.FillImage(curr / max, lossHighlight, 0.3f, 0.2f, ActionSystem.ActionGroup.NoGroup));

            timer = showTime;
            // Image.fillAmount clamps to 0–1, so negative health also reads 0 and removes the bar.
            if (slide.fillAmount == 0)
            {
                Destroy(gameObject);
            }
        }
    }

    // Rotate toward the camera and disappear when not in use
    void Update()
    {
        // Runs before the isInWorld check, so the highlight still animates for bars that are not
        // placed in the world.
        actionList.Update(Time.deltaTime);

        if (!isInWorld)
        {
            return;
        }

        transform.rotation = cam.transform.rotation;
        transform.position = target.position + offset;

        if (timer > 0)
        {
            timer -= Time.deltaTime;
            return;
        }

        transform.GetChild(0).gameObject.SetActive(false);
    }
}
