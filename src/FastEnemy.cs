using Cinemachine;
using Unity.VisualScripting;
using UnityEngine;

/// <summary>
/// Fast enemy class that extends Enemy parent class
/// </summary>
public class FastEnemy : Enemy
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
    /// Amount of force at which the melee enemies push the player
    /// </summary>
    public float attackForce;
    /// <summary>
    /// Amount of force at which the melee enemy gets pushed backwards
    /// </summary>
    public float attackBackForce;
    /// <summary>
    /// Attack speed of the melee attack
    /// </summary>
    public float attackSpeed;
    /// <summary>
    /// Time the enemy has to wait to attack, also called anticipation
    /// </summary>
    public float anticipationTime;

    [Tooltip("Where is the position of the enemy sword hitbox")]
    [SerializeField] Transform swordOffset;
    [Tooltip("The size of the sword's hitbox")]
    [SerializeField] Vector3 swordBox;
    [Header("Attack Animation Effects")]
    [SerializeField] TrailRenderer trail;
    [SerializeField] SpriteRenderer swingAttackSignifier;
    [SerializeField] LineRenderer targetLine;
    /// <summary>
    /// GameObject of the enemy sword
    /// </summary>
    public GameObject sword;
    /// <summary>
    /// Indicates if the enemy is spinning with its sword
    /// </summary>
    public bool spinnin;
    /// <summary>
    /// Trail length or attack 2
    /// </summary>
    public float rotationTrailLength;
    /// <summary>
    /// Trail length of attack 1
    /// </summary>
    public float swipeTrailLength;
    /// <summary>
    /// Range of the laser sight that the enemy has when spinning
    /// </summary>
    public float rotationSightLength;
    /// <summary>
    /// Length of yellow clank fx
    /// </summary>
    private float clankFXTimer;
    /// <summary>
    /// Timer reference for the max clank FX timer
    /// </summary>
    private float maxClankFXTime = 0.5f;

    [Header("Audio")]
    /// <summary>
    /// Array of special attack voice lines for use in encounters with sword wielding enemy 
    /// </summary>
    public AudioClip[] spAttackVoice;
    /// <summary>
    /// Sound FX for the revvup of the enemy spinning
    /// </summary>
    public AudioClip revUp;

    /// <summary>
    /// Time for the enemy's dash when attacking
    /// </summary>
    public float dashTime = 1.0f;
    /// <summary>
    /// Rotation Speed on the sword attack
    /// </summary>
    public float rotSpeed = 0.1f;
    /// <summary>
    /// The amount of force at which the enemy can move in its dash when attacking
    /// </summary>
    public float moveForce = 20f;

    private float spinTimer;
    private float m_spinTimer;

    /// <inheritdoc/>
    public override void Start()
    {
        // Runs the shared Enemy setup before hiding the spin sight line, so the line starts
        // invisible until Attack2 colours it.
        base.Start();
        targetLine.startColor = Color.clear;
        targetLine.endColor = Color.clear;
    }

    /// <inheritdoc/>
    public override void FixedUpdate()
    {       
        //player is within range then activate aggro on behavior tree
        if (Vector3.Distance(player.transform.position, transform.position) <= range)
        {
            // Only ever sets seePlayer to true; leaving range does not clear it here, so aggro
            // persists once gained.
            tree.bb.UpdateValue("seePlayer", true);
        }

        // While the spin attack is running, the enemy keeps turning to face the player on the
        // horizontal plane only.
        if (spinnin && spinTimer > 0.0f)
        {
            Vector3 lookDir = player.transform.position - transform.position;
            // Zeroing y keeps the enemy upright when the player stands higher or lower.
            lookDir.y = 0;
            Quaternion lookRotation = Quaternion.LookRotation(lookDir);

            // A factor of 20 per second makes the turn close most of the gap within a few frames
            // without snapping.
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * 20f);
        }

        // The clank tint lasts maxClankFXTime seconds and then reverts to the standard colour
        // once.
        if(clankFXTimer > 0.0f)
        {
            clankFXTimer -= Time.deltaTime;
            if (clankFXTimer <= 0.0f)
            {
                SetMaterialColor(MasterAI.EnemyStandardColor);
            }
        }
        

        //calling base fixed update for all the pertinent logic and rendering
        base.FixedUpdate();
    }

    public override bool MoveTowardsPlayer()
    {
        // A stunned enemy reports the step as done so the behaviour tree does not wait on
        // movement.
        if (stunTimer > 0)
            return true;
        //when within range to perform attack instead
        if (Vector3.Distance(player.transform.position, transform.position) <= attackRange + MasterAI.MyBlackboard["PlayerRadius"].floatVal)
        {
            //stops movement of enemy
            GetComponent<Rigidbody>().velocity = new Vector3(0.0f, 0.0f, 0.0f);
            // Stopping counts as arrival; the player's radius from the blackboard is added so
            // range is measured to the player's edge.
            return true;
        }
        
        //takes in slightly different directions to create curved movement towards the player
        Vector3 d = transform.position - player.transform.position;
        // d points from the player to the enemy, so -d is the direction toward the player.
        d.Normalize();
        // Turning is limited to speed radians per second, so the enemy curves in rather than
        // facing the player instantly.
        Vector3 newLook = Vector3.RotateTowards(transform.forward, -d, speed * Time.deltaTime, 0.0f);
        transform.rotation = Quaternion.LookRotation(newLook);
        // y is cleared only after the look direction is set, so the velocity stays horizontal
        // while the facing may tilt.
        d.y = 0;

        GetComponent<Rigidbody>().velocity = -d * speed;

        // Returning false tells the caller the enemy is still approaching.
        return false; 
    }

    /// <inheritdoc/>
    public override bool Attack()
    {
        // Stunned enemies skip the attack and report it as handled.
        if (stunTimer > 0)
            return true;

        if (attacking == false)
        {
            trail.enabled = true;
            trail.time = swipeTrailLength;

            Vector3 boxSize = swordBox;
            Vector3 attackOffset = Vector3.zero;

            // Wind-up pose: the model turned 90 degrees one way; the swing then goes to 120
            // degrees the other way, 210 degrees in all.
            Vector3 initialRotation = new Vector3(enemyModel.transform.localRotation.eulerAngles.x, enemyModel.transform.localRotation.eulerAngles.y + 90.0f, enemyModel.transform.localRotation.eulerAngles.z);

            //swing initiation
            Vector3 newRotation = new Vector3(enemyModel.transform.localRotation.eulerAngles.x, enemyModel.transform.localRotation.eulerAngles.y - 120.0f, enemyModel.transform.localRotation.eulerAngles.z);

            // The signifier stays up 0.1 s longer than the anticipation so it does not vanish
            // before the colour fade ends.
            ActionSystem.ShowFor showSigni = new ActionSystem.ShowFor(swingAttackSignifier.gameObject, anticipationTime + 0.1f, 0.0f, ActionSystem.ActionGroup.AttackAnimation, false);
            // Fades from light to hard warning over 90% of the anticipation.
            ActionSystem.ChangeColor chgClr2 = new ActionSystem.ChangeColor(MasterAI.EnemyWarnLightColor, MasterAI.EnemyWarnHardColor, 0.0f, 1.0f, SetLungeWarnColor, anticipationTime * 0.9f, 0.0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Sin);
            // Starts at 90% of the anticipation, flashing white just before the swing.
            ActionSystem.ChangeColor chgClr3 = new ActionSystem.ChangeColor(MasterAI.EnemyWarnHardColor, Color.white, 0.75f, 0.75f, SetLungeWarnColor, 0.01f, anticipationTime * 0.9f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Sin);

            actionList.Add(showSigni);
            actionList.Add(chgClr2);
            actionList.Add(chgClr3);


            //enemy anticipation
            ActionSystem.PlayAttackTell calImpendingDoom = new ActionSystem.PlayAttackTell(this, anticipationTime, 0.0f, ActionSystem.ActionGroup.AttackAnimation, true);
            // Blocking tell: actions queued after it wait for the anticipation to finish.
            actionList.Add(calImpendingDoom);

            //anticipation motion
            ActionSystem.RotateNoLerp rotatR = new ActionSystem.RotateNoLerp(initialRotation, Vector3.zero, enemyModel.gameObject, rotSpeed, 0.0f, ActionSystem.ActionGroup.AttackAnimation, true, Easing.EaseType.SquareRoot);
            actionList.Add(rotatR);
            
            //enable sword collider when attack is performed
            ActionSystem.MakeDamageBox dmgBox1 = new ActionSystem.MakeDamageBox(swordOffset.gameObject, attackSpeed, GetAttackData(0), attackOffset, boxSize,
                    LayerMask.NameToLayer("EnemyHit"), 0.0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear);
            actionList.Add(dmgBox1);

            // Audio timing is passed as wind-up time and swing time so the sound lines up with the
            // blow.
            PlayAttackAudio(rotSpeed, attackSpeed);

            //swing
            ActionSystem.RotateNoLerp rotatS = new ActionSystem.RotateNoLerp(newRotation, initialRotation, enemyModel.gameObject, attackSpeed * 3, 0.0f, ActionSystem.ActionGroup.AttackAnimation, true, Easing.EaseType.SquareRoot);
            actionList.Add(rotatS);
            ActionSystem.RotateNoLerp rotatX = new ActionSystem.RotateNoLerp(Vector3.zero, newRotation, enemyModel.gameObject, attackSpeed, 0.0f, ActionSystem.ActionGroup.AttackAnimation, true, Easing.EaseType.SquareRoot);
            actionList.Add(rotatX);

            // Base Attack is called once at the start; later frames only poll for the animation
            // end.
            base.Attack();
        }
        else
        {
            // The attack ends only when every AttackAnimation action has finished, not when the
            // call returns.
            if (actionList.IsEmptyOfType(ActionSystem.ActionGroup.AttackAnimation))
            {
                // Animation End
                attacking = false;
                trail.enabled = false;
            }
        }

        return attacking;
    }
    /// <inheritdoc/>
    public override bool Attack2()
    {
        // A stunned enemy skips the spin and reports it as handled.
        if (stunTimer > 0)
            return true;

        float delay = 0;
        if (attacking == false)
        {
            spinnin = true;
            trail.enabled = true;
            trail.time = rotationTrailLength;            
            // Placeholder value so the facing logic in FixedUpdate runs this frame; it is
            // overwritten below with the real spin length.
            spinTimer = 10.5f;

            Vector3 boxSize = swordBox;
            Vector3 attackOffset = Vector3.zero;

            audioSoundEffects.PlayOneShot(revUp);

            PlaySPAttackAudio(0.0f, 0.5f);

            //anticipation of spin 
            for (int i = 0; i < 10; i++)
            {
                ActionSystem.MakeDamageBox dmgBox1 = new ActionSystem.MakeDamageBox(swordOffset.gameObject, 1.0f-0.1f*i , GetAttackData(0), attackOffset, boxSize,
                    LayerMask.NameToLayer("EnemyHit"), 0.0f, ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.Linear);
                actionList.Add(dmgBox1);

                ActionSystem.RotateNoLerp rotatR = new ActionSystem.RotateNoLerp(
                    new Vector3(enemyModel.transform.localRotation.eulerAngles.x + 360.0f,
                    enemyModel.transform.localRotation.eulerAngles.y,
                    enemyModel.transform.localRotation.eulerAngles.z), enemyModel.transform.localRotation.eulerAngles, enemyModel.gameObject, 1.0f - 0.1f * i, 0.0f, ActionSystem.ActionGroup.AttackAnimation, true);
                actionList.Add(rotatR);

                // delay sums the spin durations, 5.5 s, to time the sight-line telegraph.
                delay += 1.0f - 0.1f * i;
            }

            // Non-blocking, so the dash runs alongside the following fast spins.
            ActionSystem.MoveForward moveForwar = new ActionSystem.MoveForward(moveForce, this.gameObject, dashTime, 0.0f,
                ActionSystem.ActionGroup.AttackAnimation, false, Easing.EaseType.SquareRoot);
            actionList.Add(moveForwar);

            // Nine further 0.1 s spins with weak fixed damage of 1, stepping i from 0.1 to 0.9.
            for(float i = 0.1f; i < 1.0f; i += 0.1f)
            {
                ActionSystem.MakeDamageBox dmgBox1 = new ActionSystem.MakeDamageBox(swordOffset.gameObject, 0.1f, new DamageData(1f), attackOffset, boxSize,
                    LayerMask.NameToLayer("EnemyHit"), 0.0f, ActionSystem.ActionGroup.AttackAnimation, false);
                actionList.Add(dmgBox1);

                ActionSystem.RotateNoLerp rotatR = new ActionSystem.RotateNoLerp(
                    new Vector3(enemyModel.transform.localRotation.eulerAngles.x + 360.0f,
                    enemyModel.transform.localRotation.eulerAngles.y,
                    enemyModel.transform.localRotation.eulerAngles.z), enemyModel.transform.localRotation.eulerAngles, enemyModel.gameObject, 0.1f, 0.0f, ActionSystem.ActionGroup.AttackAnimation, true);
                actionList.Add(rotatR);
            }

            // m_spinTimer keeps the full length so the telegraph phases can be measured as
            // fractions of it.
            m_spinTimer = delay;
            spinTimer = delay;

            base.Attack();
        }
        else
        {            
            if (actionList.IsEmptyOfType(ActionSystem.ActionGroup.AttackAnimation))
            {               
                spinnin = false;
                attacking = false;
                trail.enabled = false;
                SetLineColor(Color.clear, Color.clear, 0.0f);
            }
            else
            {
                spinTimer -= Time.deltaTime;
                if (spinTimer > 0.0f)
                {
                    //section telegraph
                    if (spinTimer > m_spinTimer / 5.0f)
                    {
                        
                        SetLineColor(MasterAI.EnemyWarnLightColor, MasterAI.EnemyWarnLightColor, ((m_spinTimer - spinTimer) / m_spinTimer) / 2.0f);
                    }
                    else if (targetLine.startColor.r != 1.0f || spinTimer < m_spinTimer / 8.0f)
                    {
                        //section absolute
                        SetLineColor(Color.white, Color.white, 0.75f);
                    }
                    else
                    {
                        //section final
                        SetLineColor(MasterAI.EnemyWarnHardColor, MasterAI.EnemyWarnHardColor, 0.75f);
                    }
                }
                else
                {
                    //turn off
                    SetLineColor(Color.clear, Color.clear, 0.0f);
                    
                }
            }
        }

        // Updated every call, so the sight line follows the enemy's facing during the spin.
        targetLine.SetPosition(1, transform.forward * rotationSightLength + transform.position);
        targetLine.SetPosition(0, transform.position);

        return attacking;
    }

    /// <inheritdoc/>
    public override bool Aim()
    {
        // Turns toward the player at 5 radians per second.
        Vector3 vec = transform.position - player.transform.position;
        vec.Normalize();
        Vector3 newLook = Vector3.RotateTowards(transform.forward, -vec, 5f * Time.deltaTime, 0.0f);
        transform.rotation = Quaternion.LookRotation(newLook);

        vec = -vec;
        // Aiming counts as done once the facing is within 0.1 of the direction to the player.
        if (Vector3.Distance(newLook, vec) < 0.1f)
            return true;
        return false;
    }


    /// <inheritdoc/>
    public override void OnTakeDamage(DamageData data)
    {
        base.OnTakeDamage(data);

        // Death is checked after the base damage is applied.
        if (health <= 0)
        {  
            AudioManager.PlayRandom(audioEncounter, deathVoice);
            OnDeath(data);
        }
        else if (!spinnin || data.heavy)
        {
            // A real hit ends any clank tint at once.
            clankFXTimer = 0.0f;
            PlayDamageAudio(0f, 0.2f);          
            if (!alreadyKnocked)
            {
                AddHitStun(data.hitStun);

                // Knockdown builds up across hits; it triggers only when the meter is full and the
                // hit allows it.
                knockdownVal += data.knockdown;
                //If the knockdown meter is maxed out then trigger knockdown animation
                //else do the regular TakeHit status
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
                //just post knockdownevents again
                PostKnockDown(data);
            }
        }
        else
        {
            //add clanking politely
            SetMaterialColor(MasterAI.EnemyClankColor);
            clankFXTimer = maxClankFXTime;
        }
        // HitCall runs for every hit, including clanks and the killing blow.
        HitCall(data);
    }


    /// <summary>
    /// Hides the signifier whenever the alpha reaches zero so no invisible sprite is left active.
    /// </summary>
    private void SetLungeWarnColor(Color newColor, float newAlpha)
    {
        newColor.a = newAlpha;
        swingAttackSignifier.color = newColor;

        if (newAlpha <= 0.0f)
        {
            swingAttackSignifier.gameObject.SetActive(false);
        }
        else
        {
            swingAttackSignifier.gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// After some delay, fire off Special attack voice lines for the sword Enemy that will radomly choose an option when triggered by this function
    /// </summary>
    /// <param name="delay">Amount of time that the function will wait before firing</param>
    /// <param name="length">Total amount of time that the enemy's special attack lasts</param>
    public void PlaySPAttackAudio(float delay, float length)
    {
        // The voice line plays only when no other attack line is playing, so enemies do not talk
        // over each other.
        if (AudioManager.Instance.GetAttacksPlaying() == 0)
        {
            //anticipation voicelines are fixed
            audioList.Add(new ActionSystem.AudioAttackAction(length));

            // Picks a random clip; the array must not be empty.
            audioEncounter.clip = spAttackVoice[Random.Range(0, spAttackVoice.Length)];
            audioEncounter.PlayDelayed(delay);
        }
    }

    /// <summary>
    /// Also tints the eyes with the start colour, so eyes and sight line always match.
    /// </summary>
    private void SetLineColor(Color startColor, Color endColor, float alpha)
    {
        if (startColor == Color.clear)
            Debug.Log("Clear Color!");

        Gradient gradient = new Gradient();
        gradient.SetKeys(
            new GradientColorKey[] { new GradientColorKey(startColor, 0.0f), new GradientColorKey(endColor, 1.0f) },
            new GradientAlphaKey[] { new GradientAlphaKey(alpha, 0.0f), new GradientAlphaKey(alpha, 1.0f) }
        );
        targetLine.colorGradient = gradient;
        enemyMaterial.SetColor("_Eyes", startColor);
    }


}
