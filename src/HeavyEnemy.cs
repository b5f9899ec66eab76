using Cinemachine;
using Unity.VisualScripting;
using UnityEngine;

/// <summary>
/// Heavy enemy class that extends Enemy parent class
/// </summary>
public class HeavyEnemy : Enemy
{
    /// <summary>
    /// Range that the enemy can see the player in
    /// </summary>
    public float range;
    /// <summary>
    /// Speed of the enemy movement
    /// </summary>
    public int speed;
    /// <summary>
    /// Range that the enemy can attack the player in
    /// </summary>
    public float attackRange;
    [Header("Attack Info")]
    /// <summary>
    /// Attack speed of the enemy
    /// </summary>
    public float attackSpeed;
    /// <summary>
    /// Time it takes for the enemy to fly in a aerial attack
    /// </summary>
    public float fly_time = 1.0f;
    private float current_time;

    [Header("Attack Animation Effects")]
    [SerializeField] TrailRenderer trail;
    [SerializeField] SpriteRenderer spinNotifier;
    [SerializeField] SpriteRenderer landSignifier;
    [SerializeField] private float tellTime = 0.3f;
    /// <summary>
    /// Length of yellow clank fx
    /// </summary>
    private float clankFXTimer;
    /// <summary>
    /// Timer reference for the max clank FX timer
    /// </summary>
    private float maxClankFXTime = 0.5f;

    /// <summary>
    /// Starting position of the heavy enemy's aerial attack
    /// </summary>
    public Vector3 start;
    /// <summary>
    /// Arc point of the top of the arc for the heavy enemy
    /// </summary>
    Vector3 top;
    /// <summary>
    /// Ending position for the heavy enemy when attacking
    /// </summary>
    public Vector3 end;

    /// <summary>
    /// is midjump
    /// </summary>
    private bool middleJump = false;

    [Header("Audio")]
    /// <summary>
    /// Array of special attack voice lines for use in encounters with hammer wielding enemy 
    /// </summary>
    public AudioClip[] spAttackVoice;
    /// <summary>
    /// Sound effect for when the enemy lands in their ground attack
    /// </summary>
    public AudioClip fall;

    /// <inheritdoc/>
    public override void Start()
    {
        base.Start();
    }

    /// <inheritdoc/>
    public override void FixedUpdate()
    {
        
        //if player is level distance away from enemy, then the enemy will move towards player
        if (Vector3.Distance(player.transform.position, transform.position) <= range)
        {
            // Only ever sets seePlayer to true, so aggro persists once gained.
            tree.bb.UpdateValue("seePlayer", true);
        }

        base.FixedUpdate();


        // The clank tint is cleared after the base update, once maxClankFXTime has run out.
        if (clankFXTimer > 0.0f)
        {
            clankFXTimer -= Time.deltaTime;
            if (clankFXTimer <= 0.0f)
            {
                SetMaterialColor(MasterAI.EnemyStandardColor);
            }
        }
    }

    /// <summary>
    /// Makes the heavy enemy approach the player and move towards them
    /// </summary>
    public override bool MoveTowardsPlayer()
    {
        if (stunTimer > 0)
            return true;

        //takes in player location relative to the enemy, and then moves the enemy towards the player
        Vector3 vec = transform.position - player.transform.position;
        vec.Normalize();
        vec.y = 0;
        // y is cleared after normalising, so the horizontal speed drops when the player is far
        // above or below.
        GetComponent<Rigidbody>().velocity = -vec * speed;
      
        // Always returns true, so approaching completes every step.
        return true;
    }

    /// <inheritdoc/>
    public override bool Attack()
    {
        if (stunTimer > 0)
            return true;

        //if attack is not ongoing, then initialize the values for the attack
        if (attacking == false)
        {
            // Adding red to the hard warning colour pushes the eyes brighter red during the
            // wind-up.
            enemyMaterial.SetColor("_Eyes", MasterAI.EnemyWarnHardColor+Color.red);

            // Wind-up turns 90 degrees back over 0.4 s before the spin.
            float totalRotation = -90;
            float anticipationDn = 0.4f;
            //anticipation
            ActionSystem.PlayAttackTell calImpendingDoom = new ActionSystem.PlayAttackTell(this, tellTime, anticipationDn-tellTime, ActionSystem.ActionGroup.AttackAnimation, false);
            actionList.Add(calImpendingDoom);
            
            ActionSystem.ShowFor showSigni = new ActionSystem.ShowFor(spinNotifier.gameObject, anticipationDn + 0.1f, 0.0f, ActionSystem.ActionGroup.AttackAnimation, false);
            actionList.Add(showSigni);
            ActionSystem.ChangeColor chgClr2 = new ActionSystem.ChangeColor(MasterAI.EnemyWarnLightColor, MasterAI.EnemyWarnHardColor, 0.0f, 1.0f, SetSpinWarnColor, anticipationDn-tellTime, 0.0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Sin);
            actionList.Add(chgClr2);
            ActionSystem.ChangeColor chgClr3 = new ActionSystem.ChangeColor(MasterAI.EnemyWarnLightColor, Color.white, 0.75f, 0.75f, SetSpinWarnColor, 0.01f, anticipationDn-tellTime, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Sin);
            actionList.Add(chgClr3);

            // Blocking, so the trail, hitbox and spin start only after the wind-up turn.
            ActionSystem.RotateNoLerp initMove = new ActionSystem.RotateNoLerp(transform.rotation.eulerAngles + new Vector3(0, totalRotation, 0), transform.rotation.eulerAngles, gameObject, anticipationDn, 0.0f, ActionSystem.ActionGroup.AttackAnimation, true);
            actionList.Add(initMove);

            //at the end of the anticipation time, the trail becomes on "visible"
            actionList.Add(new ActionSystem.TrailSet(trail, attackSpeed, 0.0f, ActionSystem.ActionGroup.AttackAnimation, false));

            //make damage box and then perform the 360 spin attack
            Vector3 boxSize = GetComponent<BoxCollider>().size;
            Vector3 attackOffset = Vector3.zero;                                
            ActionSystem.MakeDamageBox dmgBox1 = new ActionSystem.MakeDamageBox(enemyModel.gameObject, attackSpeed, GetAttackData(0), attackOffset, boxSize,
                LayerMask.NameToLayer("EnemyHit"), 0.0f, ActionSystem.ActionGroup.AttackAnimation, false);
            actionList.Add(dmgBox1);

            // The spin covers 360 degrees plus the 90 degree wind-up, ending one full turn past
            // the start.
            ActionSystem.RotateNoLerp rotatS = new ActionSystem.RotateNoLerp(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y + 360.0f - totalRotation, transform.rotation.eulerAngles.z),
                transform.rotation.eulerAngles, gameObject, 0.5f, 0.0f, ActionSystem.ActionGroup.AttackAnimation, true, Easing.EaseType.SquareRoot);

            actionList.Add(rotatS);
            
            PlayAttackAudio(0.0f, 0.5f);

            base.Attack();
        }
        else
        {
            
            // Unlike the fast enemy, this waits for every action in the list, not just the attack
            // group.
            if (actionList.IsEmpty)
            {                
                attacking = false;
                enemyMaterial.SetColor("_Eyes", Color.black);

                trail.enabled = false;
            }
        }

        return attacking;
    }

    /// <inheritdoc/>
    public override bool Attack2()
    {
        if (stunTimer > 0)
            return true;

        if (attacking == false)
        {
            PlaySPAttackAudio(0.0f, 1.0f);
            
            base.Attack();
        }

        // time is progress through the jump from 0 to 1.
        float time = current_time / fly_time;
        // At the peak the landing hitbox and warning are added once; middleJump stops it
        // repeating.
        if (time >= 0.5f && middleJump == false)
        {
            
            Vector3 boxSize = GetComponent<BoxCollider>().size;
            Vector3 attackOffset = Vector3.zero;

            // The hitbox lasts the rest of the flight, fly_time minus elapsed time.
            ActionSystem.MakeDamageBox dmgBox1 = new ActionSystem.MakeDamageBox(enemyModel.gameObject, fly_time-current_time, GetAttackData(1), attackOffset, boxSize,
                LayerMask.NameToLayer("EnemyHit"), 0.0f, ActionSystem.ActionGroup.AttackAnimation, false);
            actionList.Add(dmgBox1);

            middleJump = true;
            float half = fly_time/2.0f;
            ActionSystem.ShowFor showSigni = new ActionSystem.ShowFor(landSignifier.gameObject, half + 0.1f, 0.0f, ActionSystem.ActionGroup.AttackAnimation, false);
            ActionSystem.ChangeColor chgClr2 = new ActionSystem.ChangeColor(MasterAI.EnemyWarnLightColor, MasterAI.EnemyWarnHardColor, 0.0f, 1.0f, SetLandWarnColor, half, 0.0f,
                ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Sin);
            ActionSystem.ChangeColor chgClr3 = new ActionSystem.ChangeColor(MasterAI.EnemyWarnHardColor, Color.white, 0.75f, 0.75f, SetLandWarnColor, 0.01f, half, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Sin);

            actionList.Add(showSigni);
            actionList.Add(chgClr2);
            actionList.Add(chgClr3);
        }

        // Quadratic Bezier from start through top to end: at time 0.5 the enemy is a quarter of
        // the way between the midpoint and the control point.
        if (time <= 1)
        {
            Vector3 ab = Vector3.Lerp(start, top, time);
            Vector3 bc = Vector3.Lerp(top, end, time);

            Vector3 y = Vector3.Lerp(ab, bc, time);
            gameObject.transform.position = y;
            // Time only advances while this is called, so a stalled tree freezes the enemy
            // mid-air.
            current_time += Time.deltaTime;
            landSignifier.transform.position = end;
        }
        else
        {
            
            // Landing resets the jump state so the next Attack2 starts a new arc.
            CameraEffects.Instance.Cinecamerashake(0.4f, 2.5f, 1.5f);
            attacking = false;
            current_time = 0.0f;
            middleJump = false;

            audioSoundEffects.PlayOneShot(fall);

            Stop();
           
            
            return false;
        }

        return attacking;
    }

    /// <inheritdoc/>
    public override bool Aim()
    {
        Vector3 look = new Vector3(player.transform.position.x, transform.position.y, player.transform.position.z);

        Vector3 vec = transform.position - look;
        vec.Normalize();
        Vector3 newLook = Vector3.RotateTowards(transform.forward, -vec, 5f * Time.deltaTime, 0.0f);
        transform.rotation = Quaternion.LookRotation(newLook);

        // The landing spot keeps the enemy's own height, so the jump lands on level ground.
        end = new Vector3(player.transform.position.x, transform.position.y, player.transform.position.z);
        start = transform.position;
        // Arc control point 10 units above the midpoint; the arc itself peaks 5 units up.
        top = Vector3.Lerp(start, end, 0.5f) + (Vector3.up * 10.0f);

        vec = -vec;
        if (Vector3.Distance(newLook, vec) < 0.1f)
            return true;

        return false;
    }

    /// <inheritdoc/>
    public override void OnTakeDamage(DamageData data)
    {
        base.OnTakeDamage(data);
        // A killing hit only runs OnDeath; the hit logic below is for the living.
        if (health <= 0)
        {           
            AudioManager.PlayRandom(audioEncounter, deathVoice);
            OnDeath(data);            
        }

        // Only heavy hits stagger this enemy; other hits only clank.
        else if (data.heavy)
        {
            clankFXTimer = 0.0f;
            enemyMaterial.SetColor("_Eyes", Color.black);

            PlayDamageAudio(0f, 0.2f);

            // A heavy hit mid-jump snaps the enemy to the landing spot over 0.3 s and ends the
            // jump timer, so the jump lands there once the stun is over.
            if (current_time > 0.0f)
            {
                actionList.Add(new ActionSystem.Move(end, this.gameObject, 0.3f, 0, ActionSystem.ActionGroup.NoGroup, false, Easing.EaseType.Linear));
                current_time = fly_time;
                middleJump = true;
            }
                        
            if (!alreadyKnocked)
            {
                AddHitStun(data.hitStun);
                knockdownVal += data.knockdown;
                //If the knockdown meter is maxed out then do knockdown animation
                //else do the regular TakeHit status
                if (IsKnockdownReady && data.canKnockdown)
                {
                    OnKnockdown(data);
                }
                else
                {
                    //play flinch animation
                    PostKnockDown(data);
                }
            }
            else
            {
                //just post knockdownevents again
                PostKnockDown(data);
            }
        }
        else if (!data.heavy)
        {
            SetMaterialColor(MasterAI.EnemyClankColor);
            clankFXTimer = maxClankFXTime;
        }
        HitCall(data);
    }

    protected override void SetMaterialColor(Color newColor)
    {
        // Sets _Tint rather than the base colour, so clank and standard colours tint the material.
        enemyMaterial.SetVector("_Tint", newColor);
    }



    public void PlaySPAttackAudio(float delay, float length)
    {
        if (AudioManager.Instance.GetAttacksPlaying() == 0)
        {
            //anticipation voicelines are fixed
            audioList.Add(new ActionSystem.AudioAttackAction(length));
            // Picks a random clip; the array must not be empty.
            audioEncounter.clip = spAttackVoice[Random.Range(0, spAttackVoice.Length)];
            audioEncounter.PlayDelayed(delay);
        }
    }

    private void SetSpinWarnColor(Color startColor, float alpha)
    {
        startColor.a = alpha;
        spinNotifier.color = startColor;

        if (alpha <= 0.0f)
        {
            spinNotifier.gameObject.SetActive(false);
        }
        else
        {
            spinNotifier.gameObject.SetActive(true);
        }
        // The eyes follow the spin warning colour.
        enemyMaterial.SetColor("_Eyes", startColor);
    }

    private void SetLandWarnColor(Color startColor, float alpha)
    {
        startColor.a = alpha;
        landSignifier.color = startColor;

        if (alpha <= 0.0f)
        {
            landSignifier.gameObject.SetActive(false);
        }
        else
        {
            landSignifier.gameObject.SetActive(true);
        }
    }
}
