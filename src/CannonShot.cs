/*
 * Flies a shot out along its forward axis for halfwayTime, then back along the reverse direction
 * for another halfwayTime, so it lands near its start point. It then deals radius damage there,
 * plays effects, camera shake and a sound, and destroys itself. Its impact circle is held still in
 * the world while it fades and grows in during the falling half.
 */
using UnityEngine;

public class CannonShot : MonoBehaviour
{
    public float moveSpeed = 10f;
    public float halfwayTime = 1f;
    public float impactRadius = 5f;

    private float halfwayTimer;
    private bool falling;

    private Vector3 startScale;
    
    private ActionSystem.ActionList actionList = new ActionSystem.ActionList();

    public SpriteRenderer impactSignifier;
    [HideInInspector]
    public DamageData damage;

    public AudioClip impactClip;

    void Start()
    {
        halfwayTimer = halfwayTime;
        // The circle starts fully transparent and 3 units lower. Update overwrites its scale once
        // the fall begins.
        startScale = impactSignifier.transform.localScale;
        impactSignifier.transform.localScale *= impactRadius;
        impactSignifier.color = new Color(impactSignifier.color.r, impactSignifier.color.g, impactSignifier.color.b, 0f);
        Vector3 ip = impactSignifier.transform.position;
        ip.y -= 3;
        impactSignifier.transform.position = ip;
    }
    private void Update()
    {
        halfwayTimer -= Time.deltaTime;

        if (halfwayTimer <= 0)
        {
            falling = true;

            //move circle
            float circleAlpha = (-halfwayTimer) / halfwayTime;
            // The alpha rises from 0 to 1 across the fall. For example, with halfwayTime 1 and
            // halfwayTimer at -0.5, alpha is 0.5 and the circle is half the impact radius.
            var c = impactSignifier.color;
            c.a = circleAlpha;
            impactSignifier.color = c;
            impactSignifier.transform.localScale = startScale * (impactRadius * circleAlpha);

            //trigger damage
            if (halfwayTimer <= -halfwayTime)
            {
                // Detonation comes once the fall has lasted as long as the climb, a total of 2 ×
                // halfwayTime.
                DamageData d = damage;
                DamageRadius.GenerateDamageRadius(d, transform.position, impactRadius, 0.25f, LayerMask.NameToLayer("PlayerHit"), false);

                if(d.fromOverkrill)
                    Instantiate(Resources.Load<VFXCaller>("OKImpactVFX"), impactSignifier.transform.position, Quaternion.identity).Play();
                else
                    Instantiate(Resources.Load<VFXCaller>("ImpactVFX"), impactSignifier.transform.position, Quaternion.identity).Play();

                CameraEffects.Instance.Cinecamerashake(0.05f, 10f, 1);

                AudioManager.Instance.PlayOneShot(impactClip, 1f);

                Destroy(this.gameObject);
                // Returning here keeps the destroyed shot from moving again this frame.
                return;
            }
        }

        //move bullet
        Vector3 shotDir = falling ? -transform.forward : transform.forward;
        // The same step is subtracted from the circle so that its world position cancels out the
        // shot's motion.
        Vector3 shotStep = shotDir * moveSpeed * Time.deltaTime;
        transform.position += shotStep;
        //circle should still fall so that it stays in the same place
        impactSignifier.transform.position -= shotStep;
    }
}
