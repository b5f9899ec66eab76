/*
 * Marks an enemy with a pair of scissors that grows stronger as the enemy takes damage and later
 * snaps shut on it. Start subscribes UpdateProgress and OnEnemyDeath to the target's events, and
 * OnDestroy removes those subscriptions. KrillScissorsManager calls Appear and later
 * PerformAttack. The attack also starts on its own when the waitTime countdown ends, and a krill
 * attack on the enemy re-queues the curse. PerformAttack queues a snip sequence on actionList, and
 * that sequence ends by killing the curse.
 */
using AI.Flocking;
using UnityEngine;

public class KrillScissorsCurse : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private int highestLevel = 3;
    [SerializeField] private int levelProgressThreshold = 5;

    [SerializeField] private Color[] levelColors;
    [SerializeField] private float maxWaitTime = 1.5f;

    [Header("Audio")]
    [SerializeField] private AudioClip scissorAppearSound;
    [SerializeField] private AudioClip scissorHit;
    [SerializeField] private AudioSource audioSource;


    [Header("Offsets")]
    [SerializeField] private Transform mainOffset;
    [SerializeField] private Transform bladeOffset1;
    [SerializeField] private Transform bladeOffset2;
    [SerializeField] private Vector3 curseEndOffset;

    public GameObject targetingPos;

    [Header("Scissors Blade")]
    [SerializeField] private Transform blade1;
    [SerializeField] private Transform blade2;

    [Header("Damage")]
    [SerializeField] private DamageData damage;
    [SerializeField] private Vector3 hitbox;

    [Header("Execute")]
    [SerializeField] private DamageData executeDamage;
    [SerializeField] private Vector3 executeHitbox;

    [Header("Camera Shake")]
    [SerializeField] private float camIntensity = 1f;
    [SerializeField] private float camFrequency = 0.5f;
    [SerializeField] private float camDuration = 0.2f;



    /// <summary>
    /// currentLevel indexes levelColors, so the array needs highestLevel + 1 entries. levelProgress
    /// holds the damage left over after each level-up.
    /// </summary>
    private int currentLevel;
    private int levelProgress;

    /// <summary>
    /// Must be set before Start runs, because Start subscribes to this enemy's damage and death
    /// events.
    /// </summary>
    [HideInInspector] public Enemy target;
    [HideInInspector] public Vector3 targetOffset;
    /// <summary>
    /// Counts down from maxWaitTime, and reaching zero starts the attack by itself. UpdateProgress
    /// sets it to -1 to stop that countdown.
    /// </summary>
    private float waitTime;

    public enum State
    {
        Uninitialized, Waiting, Attacking
    }

    /// <summary>
    /// Uninitialized until Appear, Waiting after it, and Attacking once PerformAttack runs. The
    /// manager reads it to choose between Appear and PerformAttack.
    /// </summary>
    private State state;
    public State MyState => state;

    private ActionSystem.ActionList actionList;
    private void Awake()
    {
        actionList = new ActionSystem.ActionList();
    }


    private Vector3 downOffset;

    private void Start()
    {
        waitTime = maxWaitTime;

        levelProgress = 0;
        currentLevel = 0;

        downOffset = new Vector3(0f, -1f, 0f);

        // A null target throws here, so whoever spawns the curse must assign it first.
        target.onDamaged += UpdateProgress;
        target.onDeathAction += OnEnemyDeath;
    }
    

    
    private void Update()
    {
        // The countdown runs in both the Uninitialized and Waiting states. It stops once the curse
        // is attacking or waitTime is no longer positive. For example, 1.5 s at 60 fps reaches
        // zero after about 90 frames.
        if (waitTime > 0 && state != State.Attacking)
        {
            waitTime -= Time.deltaTime;

            if (waitTime <= 0f)
            {
                PerformAttack();
            }
        }

        actionList.Update(Time.deltaTime);

        if (targetingPos.gameObject == null)
        {
            Destroy(gameObject);
            return;
        }


        // A destroyed enemy compares equal to null under Unity's equality, so the curse removes
        // itself once its enemy is gone. Otherwise the targeting object follows the enemy at
        // targetOffset.
        if (target == null)
        {
            Destroy(gameObject);
        }
        else
        {
            targetingPos.transform.position = target.transform.position + targetOffset;
        }
    }

    /// <summary>
    /// Called by the manager or by the countdown. Setting Attacking first stops Update's countdown
    /// from calling this again.
    /// </summary>
    public void PerformAttack()
    {
        state = State.Attacking;
        CreateSequenece();
    }

    private void CreateSequenece()
    {
        // Uses a fixed 60 degrees, with signs opposite to those in the spawning scissors' opening
        // swing.
        Vector3 angVec = new Vector3(0f, 60f, 0f);

        actionList.Add(new ActionSystem.Rotate(angVec, bladeOffset2.gameObject, 0.2f, 0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear));
        actionList.Add(new ActionSystem.Rotate(-angVec, bladeOffset1.gameObject, 0.2f, 0f, ActionSystem.ActionGroup.AttackAnimation, true, Easing.EaseType.Linear));
        // Moves mainOffset toward the target, with Vector3.up passed as the offset, before the
        // damage box opens.
        actionList.Add(new ActionSystem.Move(target.gameObject, mainOffset.gameObject, Vector3.up, 0.1f, 0f, ActionSystem.ActionGroup.AttackAnimation, true, Easing.EaseType.Linear));

        // Only blade 1 opens a damage box here, and no hit callback is passed.
        actionList.Add(new ActionSystem.MakeDamageBox(blade1.gameObject, 0.5f, damage, Vector3.zero, hitbox, LayerMask.NameToLayer("PlayerHit"), 0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear));

        actionList.Add(new ActionSystem.PlayAudio(audioSource, scissorHit, true, 0.1f, 1f, 0f, ActionSystem.ActionGroup.NoGroup, false));

        actionList.Add(new ActionSystem.Rotate(Vector3.zero, bladeOffset1.gameObject, 0.2f, 0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear));
        actionList.Add(new ActionSystem.Rotate(Vector3.zero, bladeOffset2.gameObject, 0.2f, 0f, ActionSystem.ActionGroup.AttackAnimation, true, Easing.EaseType.Linear));

        // The sequence ends by killing this object, so each curse performs one attack.
        actionList.Add(new ActionSystem.Kill(gameObject, 0.01f, 0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear));
    }

    private void CreateExecution()
    {
        target.Freeze(true);

        actionList.Add(new ActionSystem.Move(target.transform.position + Vector3.down * 1.5f, blade1.gameObject, 0.2f, 0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear));
        actionList.Add(new ActionSystem.Move(target.transform.position + Vector3.up * 1.5f, blade2.gameObject, 0.2f, 0f, ActionSystem.ActionGroup.AttackAnimation, true, Easing.EaseType.Linear));


        actionList.Add(new ActionSystem.MakeDamageBox(blade1.gameObject, 0.5f, executeDamage, Vector3.zero, executeHitbox, LayerMask.NameToLayer("PlayerHit"), 0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear));
        actionList.Add(new ActionSystem.Move(blade2.gameObject.transform.position + Vector3.up*2, blade2.gameObject, 0.1f, 0f, ActionSystem.ActionGroup.AttackAnimation, true, Easing.EaseType.Linear));
        actionList.Add(new ActionSystem.Move(blade1.gameObject, blade2.gameObject, 0.5f, 0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear));

        actionList.Add(new ActionSystem.CameraShake(camIntensity, camFrequency, camDuration, 0.4f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear));

        actionList.Add(new ActionSystem.PlayAudio(audioSource, scissorHit, true, 0.1f, 1f, 0f, ActionSystem.ActionGroup.NoGroup, false));
        actionList.Add(new ActionSystem.SetFreezeState(target, false, 0.1f, 0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear));
    }

    private void UpdateProgress(DamageData data)
    {
        // Example with a threshold of 5: progress 3 plus damage 7.4 (rounded to 7) gives 10. That
        // reaches the threshold, leaves 10 % 5 = 0 and raises the level by one. A single hit
        // raises at most one level, however large it is.
        levelProgress += Mathf.RoundToInt(data.damage);

        if (levelProgress >= levelProgressThreshold)
        {
            levelProgress %= levelProgressThreshold;
            currentLevel++;

            // Clamping keeps currentLevel a valid index into levelColors and caps the intensity at
            // currentLevel / highestLevel = 1. At level 1 of 3 the intensity is about 0.33.
            currentLevel = Mathf.Clamp(currentLevel, 0, highestLevel);

            // Reading .material gives each renderer its own material instance, so the colour
            // change affects only these blades.
            blade1.gameObject.GetComponent<MeshRenderer>().material.SetColor("_Color", levelColors[currentLevel]);
            blade1.gameObject.GetComponent<MeshRenderer>().material.SetFloat("_Intensity", (float)currentLevel / highestLevel);

            blade2.gameObject.GetComponent<MeshRenderer>().material.SetColor("_Color", levelColors[currentLevel]);
            blade2.gameObject.GetComponent<MeshRenderer>().material.SetFloat("_Intensity", (float)currentLevel / highestLevel);
        }

        // A krill attack on the cursed enemy disables the countdown through the negative waitTime
        // and re-queues the curse. When the manager dequeues it, it calls PerformAttack on a curse
        // that has already appeared.
        if (data.krillAttack)
        {
            waitTime = -1f;
            KrillScissorsManager.QueueKrizzors(this);
        }
    }

    /// <summary>
    /// Destroying the curse here also lets OnDestroy unsubscribe from the dying enemy.
    /// </summary>
    private void OnEnemyDeath(Enemy enemy)
    {
        try
        {
            if (gameObject)
            {
                Destroy(gameObject);
            }
        }
        catch
        {
            Debug.LogWarning("Scissors was already destroyed");
        }
    }

    private void OnDestroy()
    {
        // There is nothing to unsubscribe from when the enemy is already gone or was never set.
        if (target == null)
        {
            return;
        }

        target.onDamaged -= UpdateProgress;
        target.onDeathAction -= OnEnemyDeath;
        return;
    }

    /// <summary>
    /// Called by the manager for a curse still in the Uninitialized state. The switch to Waiting
    /// means the manager's next dequeue of this curse makes it attack.
    /// </summary>
    internal void Appear()
    {
        mainOffset.gameObject.SetActive(true);

        audioSource.PlayOneShot(scissorAppearSound, 0.3f);
        state = State.Waiting;
    }
}
