/*
 * A two-phase boss whose behavior tree calls the overridden move, aim and attack hooks again and
 * again; while stunned, each attack hook returns true, so the tree waits on it. Attacks queue
 * timed actions (tells, warning fades, rotations, damage boxes, trails) on the shared actionList
 * and finish once that list, or its AttackAnimation group, drains; the jump attack instead moves
 * the boss itself along a curve that Aim records. The first hit that would drop health to zero
 * starts a second phase instead: health is reset to trueHealth, the boss doubles in size, damage
 * is ignored and the tree idles until a StopImmune action ends immunity and loads the power tree.
 * In that phase damage boxes grow, and the next lethal hit runs the death path.
 */
using System;
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using static AudioManager;

public class BossEnemy : Enemy
{
    /// <summary>
    /// Distance within which FixedUpdate sets the blackboard's "seePlayer" to true; nothing in this
    /// class sets it back to false.
    /// </summary>
    public float range;
    /// <summary>
    /// Horizontal speed, in units per second, that MoveTowardsPlayer gives the rigidbody.
    /// </summary>
    public int speed;
    public float attackRange;

    /// <summary>
    /// Lifetime passed to the spin damage box and to TrailSet; Attack4 triples it for its damage
    /// box.
    /// </summary>
    [Header("Attack Info")]
    public float attackSpeed;

    /// <summary>
    /// Seconds elapsed in the current jump. It is reset on landing and on the phase change, and a
    /// heavy hit sets it to fly_time.
    /// </summary>
    private float current_time;

    /// <summary>
    /// Prefab that Attack5 spawns and fires forward.
    /// </summary>
    public GameObject projectile;

    [Header("Attack Animation Effects")]
    [SerializeField] private TrailRenderer trail;
    /// <summary>
    /// The three notifier sprites are shown during tells; the Set*WarnColor callbacks drive their
    /// colour and alpha.
    /// </summary>
    [SerializeField] private SpriteRenderer spinNotifier;
    [SerializeField] private SpriteRenderer lungeNotifier;
    [SerializeField] private SpriteRenderer landSignifier;
    /// <summary>
    /// Material that MakeImmune puts on one renderer of the model.
    /// </summary>
    [SerializeField] private Material overSharkTex;
    /// <summary>
    /// Seconds of tell. Each attack subtracts it from its wind-up, so with a 0.4 s rotation the
    /// warning fade lasts 0.1 s.
    /// </summary>
    [SerializeField] private float tellTime = 0.3f;

    //only for spAttack2
    public Vector3 start;
    /// <summary>
    /// Midpoint of start and end raised 10 units; Aim refreshes all three points on every call.
    /// </summary>
    Vector3 top;
    public Vector3 end; 
    
    /// <summary>
    /// Latch that queues the second-half damage box and the landing warnings only once per jump.
    /// </summary>
    bool middleJump = false;
    
    /// <summary>
    /// After a light hit the tint turns to the clank colour; FixedUpdate counts clankFXTimer down
    /// from this value and restores the standard colour once it reaches 0.
    /// </summary>
    float maxClankFXTime = 0.5f; 
    float clankFXTimer = 0f; 

    [Header("Audio")]
    public AudioClip[] spAttackVoice;
    /// <summary>
    /// Played when a jump lands.
    /// </summary>
    public AudioClip fall;

    public AudioClip overSharkAudio;
    public AudioSource overSharkEncounter;

    /// <summary>
    /// Health and max health given by the phase change.
    /// </summary>
    public int trueHealth = 60;

    /// <summary>
    /// While true, OnTakeDamage returns at once.
    /// </summary>
    private bool immune = false;
    /// <summary>
    /// Second-phase flag. It doubles damage boxes, lowers the landing marker further, and makes the
    /// next lethal hit kill instead of transforming.
    /// </summary>
    private bool overShark = false;

    /// <summary>
    /// emptyTree idles the boss during the transform; powerTree is loaded when immunity ends.
    /// </summary>
    [SerializeField] private BehaviorTreeReference emptyTree;
    [SerializeField] private BehaviorTreeReference powerTree;

    /// <summary>
    /// Seconds per jump; Attack2 uses current_time / fly_time as the curve parameter.
    /// </summary>
    public float fly_time = 1; 
    public float dashTime = 1; 
    public float moveForce = 20;
    /// <summary>
    /// Speed given to each projectile from Attack5.
    /// </summary>
    public float bulletForce = 10; 

    public override void Start()
    {
        base.Start();
    }
    
    public override void FixedUpdate()
    {
        // Checked every physics step, so the boss notices the player as soon as they come within
        // range.
        if (Vector3.Distance(player.transform.position, transform.position) <= range)
        {
            tree.bb.UpdateValue("seePlayer", true);
        }

        base.FixedUpdate();
        // Restores the tint once the clank flash from a light hit has run its time.
        if(clankFXTimer > 0){
            clankFXTimer -= Time.deltaTime; 
            if(clankFXTimer <= 0){
                SetMaterialColor(MasterAI.EnemyStandardColor); 
            }
        }
    }

    public override bool MoveTowardsPlayer()
    {
        // While stunned it keeps the current velocity and reports success.
        if (stunTimer > 0)
        {
            return true; 
        }
        // Normalized before y is zeroed, so a height gap slows the chase; an offset of (3, 4, 0)
        // gives (0.6, 0, 0), or 0.6 × speed.
        Vector3 direction = transform.position - player.transform.position;
        direction.Normalize();
        direction.y = 0;
        GetComponent<Rigidbody>().velocity = -direction * speed;
        return true;
    }

    /// <summary>
    /// Spin attack. The first call queues the whole sequence; later calls end the attack once every
    /// queued action is done, then reset the eyes and the trail. It returns true while the attack
    /// runs.
    /// </summary>
    public override bool Attack()
    {
        if (stunTimer > 0)
        {
            return true;
        }

        if (!attacking)
        {
            enemyMaterial.SetColor("_Eyes", MasterAI.EnemyWarnHardColor + Color.red);
            // A quarter turn away over 0.4 s, with the tell taking 0.3 s of that and the warning
            // fade the remaining 0.1 s.
            float angleRotation = -90;
            float rotationTime = 0.4f; 
            actionList.Add(new ActionSystem.PlayAttackTell(this, tellTime, rotationTime - tellTime, ActionSystem.ActionGroup.AttackAnimation));
            // The spin notifier is kept 0.1 s past the wind-up so its fade can finish.
            actionList.Add(new ActionSystem.ShowFor(spinNotifier.gameObject, rotationTime + 0.1f));
            actionList.Add(new ActionSystem.ChangeColor(MasterAI.EnemyWarnLightColor, MasterAI.EnemyWarnHardColor, 0, 1, SetSpinWarnColor, rotationTime - tellTime, easeType: Easing.EaseType.Sin));
            actionList.Add(new ActionSystem.ChangeColor(MasterAI.EnemyWarnLightColor, Color.white, 0.75f, 0.75f, SetSpinWarnColor, 0.01f, rotationTime - tellTime, easeType: Easing.EaseType.Sin));
            actionList.Add(
                new ActionSystem.RotateNoLerp(
                    transform.rotation.eulerAngles + new Vector3(0, angleRotation, 0),
                    transform.rotation.eulerAngles,
                    gameObject,
                    rotationTime
                ) //rotate away
            );
            actionList.Add(new ActionSystem.TrailSet(trail, attackSpeed, 0));
            // Doubled in the second phase to match the doubled model.
            Vector3 boxSize = overShark ? GetComponent<BoxCollider>().size * 2 : GetComponent<BoxCollider>().size;
            actionList.Add(new ActionSystem.MakeDamageBox(enemyModel.gameObject,
                    attackSpeed,
                    GetAttackData(0),
                    Vector3.zero,
                    boxSize,
                    LayerMask.NameToLayer("EnemyHit")) //rotate 360
                {StartTime = 0});

            // The target yaw is y + 360 - angleRotation, which is y + 450 for -90: a full turn
            // plus the quarter wound back.
            actionList.Add(
                new ActionSystem.RotateNoLerp(
                    new Vector3(transform.rotation.eulerAngles.x,
                        transform.rotation.eulerAngles.y + 360 - angleRotation,
                        transform.rotation.eulerAngles.z) ,
                    transform.rotation.eulerAngles,
                    gameObject,
                    0.5f,
                    0,
                    ActionSystem.ActionGroup.AttackAnimation,
                    true,
                    Easing.EaseType.SquareRoot
                ) //rotate back
            );
            PlayAttackAudio(0,0.5f);

            base.Attack();
        }
        else
        {
            // Waits on the whole list, not just AttackAnimation, so the notifier fades also hold
            // the attack open.
            if (actionList.IsEmpty)
            {
                attacking = false;
                
                enemyMaterial.SetColor("_Eyes", Color.black);
                trail.enabled = false;
            }
        }

        return attacking;
    }

    /// <summary>
    /// Jump attack along the path Aim last set. The boss is moved each call until the parameter
    /// passes 1, then it lands and returns false.
    /// </summary>
    public override bool Attack2()
    {
        if (stunTimer > 0)
        {
            return true; 
        }

        if (!attacking)
        {
            
            // The voice plays only if the encounter source is silent, so it does not restart on
            // every call.
            if (!audioEncounter.isPlaying)
            {
                PlaySPAttackAudio(0.0f, 1f);
            }
            base.Attack();
        
        }
        
        // With fly_time 1 and 0.5 s elapsed the parameter is 0.5; the frame that passes 1 takes
        // the landing branch.
        float parameter = current_time / fly_time; 
        // From the halfway point the damage box lasts the rest of the flight, fly_time -
        // current_time, and the landing warnings fade in over fly_time / 2.
        if(parameter >= 0.5f && !middleJump){
             Vector3 boxSize = GetComponent<BoxCollider>().size; 
            Vector3 boxCenter = Vector3.zero;
            if (overShark)
            {
                actionList.Add(new ActionSystem.MakeDamageBox(enemyModel.gameObject,
                        fly_time - current_time,
                        GetAttackData(1),
                        boxCenter,
                        boxSize * 2,
                        LayerMask.NameToLayer("EnemyHit"))
                    { StartTime = 0 });
            }
            else
            {
                actionList.Add(new ActionSystem.MakeDamageBox(enemyModel.gameObject,
                        fly_time - current_time,
                        GetAttackData(1),
                        boxCenter,
                        boxSize,
                        LayerMask.NameToLayer("EnemyHit"))
                    { StartTime = 0 });
            }

            middleJump = true;
            float landTime = fly_time / 2;
            actionList.Add(new ActionSystem.ShowFor(landSignifier.gameObject, landTime + 0.1f));
            actionList.Add(new ActionSystem.ChangeColor(MasterAI.EnemyWarnLightColor, MasterAI.EnemyWarnHardColor, 0, 1, SetLandWarnColor, landTime, easeType: Easing.EaseType.Sin));
            actionList.Add(new ActionSystem.ChangeColor(MasterAI.EnemyWarnHardColor, Color.white, 0.75f, 0.75f, SetLandWarnColor, 0.01f, landTime, easeType: Easing.EaseType.Sin));
        }
        if(parameter <= 1.0f){ 
            Vector3 upDestination = Vector3.Lerp(start, top, parameter);
            Vector3 downDestination = Vector3.Lerp(top, end, parameter);

            // A nested lerp, a quadratic Bezier: at 0.5 the point is start/4 + top/2 + end/4.
            // Because start and end share a height, the peak is 5 units above them.
            Vector3 finalDestination = Vector3.Lerp(upDestination, downDestination, parameter);

            gameObject.transform.position = finalDestination;
            // Advanced after the move, so position always lags the clock by one step.
            current_time += Time.deltaTime; 

            if (overShark)
            {
                // The marker sits below end, which is at the boss's own height; it goes deeper in
                // the second phase, where the model is doubled and raised.
                landSignifier.transform.position = end - new Vector3(0, 4, 0);
            }
            else
            {
                landSignifier.transform.position = end - new Vector3(0, 2, 0);
            }
            return attacking; 
        }
        else{
            //end position is player's position at the end of lerp 
            attacking = false;
            // Landing resets the jump state so the next Aim and Attack2 start from zero.
            current_time = 0;
            middleJump = false;
            audioSoundEffects.PlayOneShot(fall);
            Stop();
            return false; 
        }
    }

    /// <summary>
    /// Lunge attack. Its tell and warning cover the first 0.8 s, and the move and damage box both
    /// start at 0.9.
    /// </summary>
    public override bool Attack3()
    {
        if (stunTimer > 0)
        {
            return true; 
        }

        if (!attacking)
        {
            PlaySPAttackAudio(0.0f, 1f);
            Vector3 boxSize; 
            if (overShark)
            {
                // The second-phase box is doubled and made a further 1.3 times taller.
                boxSize = GetComponent<BoxCollider>().size * 2;
                boxSize.y *= 1.3f;
            }
            else
            {
                boxSize = GetComponent<BoxCollider>().size;
            }
            // Unlike the spin, the lunge box uses the collider's own centre and is attached to the
            // boss, not its model.
            Vector3 boxCenter = GetComponent<BoxCollider>().center;

            float attackPerpPos = .8f; 
            
            actionList.Add(new ActionSystem.PlayAttackTell(this, tellTime, attackPerpPos - tellTime, ActionSystem.ActionGroup.AttackAnimation)); //attack tell
            
            // The notifier is shown 0.2 s past the 0.8 s wind-up.
            actionList.Add(new ActionSystem.ShowFor(lungeNotifier.gameObject, attackPerpPos + 0.2f));
            actionList.Add(new ActionSystem.ChangeColor(MasterAI.EnemyWarnLightColor, MasterAI.EnemyWarnHardColor, 0, 1, SetLungeWarnColor, 0.5f, 0.0f, easeType: Easing.EaseType.Sin));

            actionList.Add(new ActionSystem.MoveForward(
                    moveForce,
                    gameObject,
                    dashTime,
                    0.9f,
                    ActionSystem.ActionGroup.AttackAnimation,
                    false,
                    Easing.EaseType.SquareRoot
                )
            );
            actionList.Add(new ActionSystem.MakeDamageBox(gameObject,
                    dashTime,
                    GetAttackData(2),
                    boxCenter,
                    boxSize,
                    LayerMask.NameToLayer("EnemyHit"))
                { StartTime = 0.9f }); //lunge
            
            actionList.Add(new ActionSystem.TrailSet(trail, attackSpeed, 0));

            base.Attack();
        }
        else
        {
            // Only the AttackAnimation group is waited on, so other queued actions can still be
            // running when the tree moves on.
            if (actionList.IsEmptyOfType(ActionSystem.ActionGroup.AttackAnimation))
            {
                attacking = false;
            }
        }
        
        return attacking;
    }
    /// <summary>
    /// A longer spin. The boss stops first, then makes three full turns behind one damage box that
    /// lasts attackSpeed × 3, with a notifier shown for 2.1 s.
    /// </summary>
    public override bool Attack4()
    {
        if (stunTimer > 0)
        {
            return true; 
        }

        if (!attacking)
        {
            PlaySPAttackAudio(0.0f, 1f);
            Stop();
            enemyMaterial.SetColor("_Eyes", MasterAI.EnemyWarnHardColor + Color.red);
            float angleRotation = -90;
            float rotationTime = 0.4f;
            actionList.Add(new ActionSystem.PlayAttackTell(this, tellTime, rotationTime - tellTime, ActionSystem.ActionGroup.AttackAnimation));
            actionList.Add(new ActionSystem.ShowFor(spinNotifier.gameObject, rotationTime + 1.7f));
            actionList.Add(new ActionSystem.ChangeColor(MasterAI.EnemyWarnLightColor, MasterAI.EnemyWarnHardColor, 0, 1, SetSpinWarnColor, rotationTime - tellTime, easeType: Easing.EaseType.Sin));
            actionList.Add(new ActionSystem.ChangeColor(MasterAI.EnemyWarnLightColor, Color.white, 0.75f, 0.75f, SetSpinWarnColor, 0.01f, rotationTime - tellTime, easeType: Easing.EaseType.Sin));
            actionList.Add(
                new ActionSystem.RotateNoLerp(
                    transform.rotation.eulerAngles + new Vector3(0, angleRotation, 0),
                    transform.rotation.eulerAngles,
                    gameObject,
                    rotationTime
                ) //rotate away
            );
            actionList.Add(new ActionSystem.TrailSet(trail, attackSpeed, 0));
            Vector3 boxSize = overShark ? GetComponent<BoxCollider>().size * 2 : GetComponent<BoxCollider>().size;
            actionList.Add(new ActionSystem.MakeDamageBox(enemyModel.gameObject,
                    attackSpeed * 3,
                    GetAttackData(0),
                    Vector3.zero,
                    boxSize,
                    LayerMask.NameToLayer("EnemyHit")) //rotate 360
                {StartTime = 0});

            actionList.Add(
                new ActionSystem.RotateNoLerp(
                    new Vector3(transform.rotation.eulerAngles.x,
                        transform.rotation.eulerAngles.y + 360 - angleRotation,
                        transform.rotation.eulerAngles.z) ,
                    transform.rotation.eulerAngles,
                    gameObject,
                    0.5f,
                    0,
                    ActionSystem.ActionGroup.AttackAnimation,
                    true,
                    Easing.EaseType.SquareRoot
                ) //rotate back
            );
            actionList.Add(
                new ActionSystem.RotateNoLerp(
                    new Vector3(transform.rotation.eulerAngles.x,
                        transform.rotation.eulerAngles.y + 360 - angleRotation,
                        transform.rotation.eulerAngles.z) ,
                    transform.rotation.eulerAngles,
                    gameObject,
                    0.5f,
                    0,
                    ActionSystem.ActionGroup.AttackAnimation,
                    true,
                    Easing.EaseType.SquareRoot
                ) //rotate back
            );
            actionList.Add(
                new ActionSystem.RotateNoLerp(
                    new Vector3(transform.rotation.eulerAngles.x,
                        transform.rotation.eulerAngles.y + 360 - angleRotation,
                        transform.rotation.eulerAngles.z) ,
                    transform.rotation.eulerAngles,
                    gameObject,
                    0.5f,
                    0,
                    ActionSystem.ActionGroup.AttackAnimation,
                    true,
                    Easing.EaseType.SquareRoot
                ) //rotate back
            );
            base.Attack();
        }
        else
        {
            if (actionList.IsEmpty)
            {
                attacking = false;
                enemyMaterial.SetColor("_Eyes", Color.black);
                trail.enabled = false;
            }
        }

        return attacking;
    }
    

    /// <summary>
    /// Fires one projectile along the boss's facing with this boss's first attack data and destroys
    /// it after 2 s. It returns false, so it finishes in a single call.
    /// </summary>
    public bool Attack5()
    {
        GameObject go = Instantiate(projectile, transform.position, Quaternion.identity);
        go.GetComponent<Rigidbody>().velocity = transform.forward.normalized * bulletForce;
        
        go.GetComponent<Projectile>().SetDamageData(GetAttackData(0));
        
        Destroy(go, 2);
        base.Attack();
        return false;
    }

    /// <summary>
    /// Turns at most 5 radians per second toward the player's spot on the boss's own plane. It
    /// returns true once facing within 0.1 of that spot.
    /// </summary>
    public override bool Aim()
    {
        Vector3 playerPlane = new Vector3(player.transform.position.x,transform.position.y,player.transform.position.z);
        Vector3 direction = transform.position - playerPlane;
        direction.Normalize();
        Vector3 newDir = Vector3.RotateTowards(transform.forward, -direction, 5 * Time.deltaTime, 0.0f);
        transform.rotation = Quaternion.LookRotation(newDir);

        // Each call also records the jump path, so Attack2 flies to where the player stood on the
        // last aim.
        end = new Vector3(player.transform.position.x,transform.position.y,player.transform.position.z);
        start = transform.position;
        top = Vector3.Lerp(start, end, 0.5f) + (Vector3.up * 10);

        if(Vector3.Distance(newDir, -direction) < 0.1f)
        {
            return true;
        }

        return false;
    }
    
    public void OverSharkActivate()
    {
        // The transform voice plays only when no attack voice is playing.
        if (AudioManager.Instance.GetAttacksPlaying() == 0)
        {
            audioList.Add(new ActionSystem.AudioAttackAction(1f, ActionSystem.ActionGroup.NoGroup));
            overSharkEncounter.clip = overSharkAudio;
            overSharkEncounter.PlayDelayed(0);
        }
        immune = true;
        overShark = true;
        health = trueHealth;
        maxHealth = trueHealth;
        // The bar is moved up to clear the doubled model and refilled to the new maximum.
        bar.offset = new Vector3(1f, 5f, 0);
        bar.UpdateHealthBar(maxHealth, maxHealth, maxHealth);
        // Drop queued attacks, end the one under way (a jump included) and idle the tree so
        // nothing interrupts the transform and the power tree attacks afresh.
        actionList.Clear();
        attacking = false;
        current_time = 0;
        middleJump = false;
        InitTree(emptyTree);
        // The bounce scale to double size is queued before StopImmune, whose End clears immunity,
        // swaps the texture and loads the power tree.
        actionList.Add(new ActionSystem.Scale(new Vector3(2, 2, 2), gameObject, 1f, 1f, ActionSystem.ActionGroup.NoGroup, true, Easing.EaseType.EaseOutBounce));
        actionList.Add(new StopImmune(gameObject, 0f, ActionSystem.ActionGroup.NoGroup, true));
        // Stand 2 above the ground (the height the last aim took off from, even mid-jump) so the
        // doubled model does not clip into it.
        transform.position = new Vector3(transform.position.x, start.y + 2, transform.position.z);
        TextSlamManager tsm = FindObjectOfType<TextSlamManager>();
        // The banner appears only if the scene has a TextSlamManager.
        if (tsm != null)
        {
            tsm.TextSlam("OVERSHARK", Color.red, TextSlamManager.textSlamColorMode.Solid);
        }
    }
    /// <summary>
    /// Every call also swaps the texture on the model's first child's third child and loads the
    /// power tree, whatever the value.
    /// </summary>
    public void MakeImmune(bool value)
    {
        immune = value;
        enemyModel.transform.GetChild(0).GetChild(2).GetComponent<Renderer>().material = overSharkTex;
        InitTree(powerTree);
    }
    
    protected override void SetMaterialColor(Color newColor)
    {
        // The tint is written to the shader's _Tint vector, not the eye colour.
        enemyMaterial.SetVector("_Tint", newColor);
    }
    
    // Death
    public override void OnDeath(DamageData data)
    {
        // Guards against running the death sequence twice.
        if (IsDead)
        {
            return;
        }

        
        // Stops the level and theme tracks by name before the end-of-game camera starts.
        AudioManager.Instance.StopSound("Level Theme");
        AudioManager.Instance.StopSound("RP05-EatMyDust-JDoe");
        AudioManager.Instance.StopSound("HD02-BanjoTime-ASmith");
        AudioManager.Instance.StopSound("GM05-GrittyGuitarBlues-JDoe");

                FinalSceneShow.BeginCameraMovements();

        
        base.OnDeath(data);
        // Inserted at the front, so this hit stop runs ahead of anything base.OnDeath queued.
        actionList.Insert(0, new ActionSystem.HitStop(gameObject, 0.9f, 5, 0, ActionSystem.ActionGroup.AllGroup));
    }
    
    public override void OnTakeDamage(DamageData data)
    {
        if (immune)
        {
            return; 
        }

        

        // A lethal first-phase hit transforms and returns before base damage or HitCall, so that
        // hit deals no damage. A lethal second-phase hit plays the death voice, runs OnDeath, and
        // still goes on to the base damage.
        if (health - data.damage <= 0)
        {
            if (!overShark)
            {
                OverSharkActivate();
                return;
            }
            else
            {
                AudioManager.PlayRandom(audioEncounter, deathVoice, 1f);
                OnDeath(data);
            }
        }
        base.OnTakeDamage(data);
        

        // A killing hit only runs OnDeath; the hit logic below is for the living.
        if (data.heavy && !IsDead)
        {
            // A heavy hit cancels any clank flash and shows black eyes.
            clankFXTimer = 0;
            enemyMaterial.SetColor("_Eyes", Color.black);
            PlayDamageAudio(0, 0.2f);
            // If hit mid-jump, snap to the landing point and end the flight, so the jump lands
            // there once the stun is over.
            if(current_time > 0){
                actionList.Add(new ActionSystem.Move(end, gameObject, 0.3f, 0)); 
                current_time = fly_time;
                middleJump = true;
            }
            // Stun and knockdown build up only if the boss is not already knocked down.
            if (!alreadyKnocked)
            {
                AddHitStun(data.hitStun);
                knockdownVal += data.knockdown;
                if (IsKnockdownReady && data.canKnockdown)
                {
                    OnKnockdown(data);
                }
                else
                {
                    PostKnockDown(data);
                }
            }
            else
            {
                PostKnockDown(data);
            }
        }
        else if (!data.heavy && !IsDead)
        {
            
            // Light hits only flash the clank tint for maxClankFXTime.
            SetMaterialColor(MasterAI.EnemyClankColor);
            clankFXTimer = maxClankFXTime;
        }

        // Reached by every hit except those ignored while immune and the one that starts the
        // transform.
        HitCall(data);
    }

    public void PlaySPAttackAudio(float delay, float length)
    {
        // Skipped while any attack voice is playing, so voices never overlap.
        if (AudioManager.Instance.GetAttacksPlaying() == 0)
        {
            audioList.Add(new ActionSystem.AudioAttackAction(length, ActionSystem.ActionGroup.NoGroup));
            // The integer Range excludes its maximum, so any index from 0 to Length - 1 can be
            // picked.
            audioEncounter.clip = spAttackVoice[UnityEngine.Random.Range(0, spAttackVoice.Length)];
            audioEncounter.PlayDelayed(delay);
        }
    }

    private void SetSpinWarnColor(Color startColor, float alpha)
    {
        startColor.a = alpha;
        spinNotifier.color = startColor;
        // At alpha 0 or below the notifier is hidden; any other alpha shows it again.
        if (alpha <= 0)
        {
            spinNotifier.gameObject.SetActive(false);
        }
        else
        {
            spinNotifier.gameObject.SetActive(true);
        }
        // The spin and lunge callbacks also tint the eyes; the landing callback does not.
        enemyMaterial.SetColor("_Eyes", startColor);
    }
    
    private void SetLungeWarnColor(Color startColor, float alpha)
    {
        startColor.a = alpha;
        lungeNotifier.color = startColor;
        if (alpha <= 0)
        {
            lungeNotifier.gameObject.SetActive(false);
        }
        else
        {
            lungeNotifier.gameObject.SetActive(true);
        }
        enemyMaterial.SetColor("_Eyes", startColor);
    }

    private void SetLandWarnColor(Color startColor, float alpha)
    {
        startColor.a = alpha;
        landSignifier.color = startColor;
        if (alpha <= 0)
        {
            landSignifier.gameObject.SetActive(false);
        }
        else
        {
            landSignifier.gameObject.SetActive(true);
        }
    }
}

/// <summary>
/// Zero-work action that waits out its duration; its End lifts the boss's immunity through
/// MakeImmune(false).
/// </summary>
public class StopImmune : ActionSystem.Action
{
    private GameObject target;
    public StopImmune(GameObject tar,float duration, ActionSystem.ActionGroup group, bool isBlocking) : base(duration, 0, group, isBlocking)
    {
        target = tar;
    }

    public override void Start()
    {
        base.Start();
    }

    public override bool Execute(float dt)
    {
        // Does nothing per frame; it is done only once its duration has elapsed.
        return IsDone;
    }

    public override void End()
    {
        target.GetComponent<BossEnemy>().MakeImmune(false);
        base.End();
    }
}
