using UnityEngine;

/// <summary>
/// Stages are assemble, fly to the target, pull pullTarget (the player) to it and hit with one
/// damage box, then recoil and destroy. backupTimer destroys it at any stage.
/// </summary>
public class KrillHookshot : KrillConstruct
{
    public float assembleTime = 0.75f;
    public float travelTime = 0.25f;
    public float pullTime = 0.25f;
    public float recoilTime = 0.5f;
    [Tooltip("How far short of the target the pull stops")]
    public float stopDistance = 2f;
    public DamageData damage;
    public Vector3 hitboxScale = new Vector3(3, 3, 3);
    public AudioClip hitClip;
    [HideInInspector] public GameObject pullTarget;
    private int stage = 0;
    private float stageTime = 0f;
    private Vector3 stageStart;

    void Start()
    {
        damage.sender = gameObject;
    }

    void Update()
    {
        backupTimer -= Time.deltaTime;
        if (backupTimer <= 0f)
            Destroy(this.gameObject);

        // A target or player that is gone ends the throw early.
        if (stage < 3 && (target == null || pullTarget == null))
        {
            stageTime = 0f;
            stage = 3;
        }

        stageTime += Time.deltaTime;

        switch (stage)
        {
            case 0: // assemble on the player
                transform.position = pullTarget.transform.position;
                if (stageTime >= assembleTime)
                    NextStage(transform.position);
                break;
            case 1: // fly to the target
                Vector3 toTarget = target.transform.position - stageStart;
                if (toTarget.sqrMagnitude > 0f)
                    transform.forward = toTarget;
                transform.position = Vector3.Lerp(stageStart, target.transform.position, stageTime / travelTime);
                if (stageTime >= travelTime)
                    NextStage(pullTarget.transform.position);
                break;
            case 2: // pull the player in, stopping short of the target
                transform.position = target.transform.position;
                Vector3 toPlayer = stageStart - target.transform.position;
                Vector3 end = target.transform.position + toPlayer.normalized * Mathf.Min(stopDistance, toPlayer.magnitude);
                pullTarget.transform.position = Vector3.Lerp(stageStart, end, stageTime / pullTime);
                if (stageTime >= pullTime)
                {
                    // Parented to the hookshot, so DamageBox can tell it is the hookshot's hit.
                    DamageBox.GenerateDamageBox(damage, Vector3.zero, this.transform, 0.5f, hitboxScale, LayerMask.NameToLayer("PlayerHit"));
                    AudioManager.Instance.PlayOneShot(hitClip, 1f);
                    NextStage(transform.position);
                }
                break;
            case 3: // recoil
                if (stageTime >= recoilTime)
                    Destroy(this.gameObject);
                break;
            default:
                break;
        }
    }

    private void NextStage(Vector3 start)
    {
        stage += 1;
        stageTime = 0f;
        stageStart = start;
    }
}
