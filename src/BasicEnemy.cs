/*
 * Melee enemy that marks "seePlayer" on its behaviour tree blackboard when the player is within
 * range. While idle and unstunned, it queues a bobbing animation on its model. Attack queues a
 * whole lunge sequence of timed actions on the first call, then on later calls waits until no
 * AttackAnimation actions remain before clearing attacking and resetting the eyes. While stunTimer
 * is positive, MoveTowardsPlayer and Attack return true at once and AttackEnd does nothing.
 */
using ActionSystem;
using UnityEngine;

public class BasicEnemy : Enemy
{
    public float range;
    public int speed;
    public float attackRange;
    [Header("Attack Info")]
    public float attackForce;
    public float attackBackForce;
    public float attackSpeed;
    public float anticipationTime;

    [SerializeField] SpriteRenderer lungeAttackSignifier;

    public override void FixedUpdate()
    {
        if (!inEntry)
        {
            //Monitor sight
            if (Vector3.Distance(player.transform.position, transform.position) <= range)
            {
                tree.bb.UpdateValue("seePlayer", true);
            }

            // Drifting animation
            if (actionList.IsEmptyOfType(ActionGroup.IdleAnimation) && stunTimer <= 0)
            {
                Move st = new Move(Vector3.up, 0.1f, new Vector3(0, 1, 0), enemyModel.gameObject, 0.25f, 0, ActionGroup.IdleAnimation,
                    true, Easing.EaseType.Linear);
                Move st2 = new Move(transform.position, enemyModel.gameObject, new Vector3(0, 1, 0), 0.5f, 0, ActionGroup.IdleAnimation,
                    true, Easing.EaseType.Linear);
                Move st3 = new Move(Vector3.up, 0.1f, new Vector3(0, 1, 0), enemyModel.gameObject, 0.25f, 0, ActionGroup.IdleAnimation,
                    true, Easing.EaseType.Linear);

                actionList.Add(st);
                actionList.Add(st2);
                actionList.Add(st3);
            }
        }

        base.FixedUpdate();
    }

    public override bool MoveTowardsPlayer()
    {
        if (stunTimer > 0)
        {
            return true;
        }
        // Stops at attackRange plus the player's radius from the blackboard, so the distance is
        // measured to the player's edge rather than their centre.
        return MoveTowards((player.transform.position), attackRange + MasterAI.MyBlackboard["PlayerRadius"].floatVal,
            speed, false, 0.5f);
    }

    public override bool Attack()
    {
        if (stunTimer > 0)
        {
            return true;
        }
        if (!attacking)
        {
            if (!audioEncounter.isPlaying)
            {
                PlayAttackAudio(anticipationTime * 0.8f, anticipationTime, 1f);
            }

            var attackSize = GetComponent<BoxCollider>().size;
            var attackCenter = GetComponent<BoxCollider>().center;
            DamageData data = GetAttackData(0);

            // Timings scale with anticipationTime. With anticipationTime 1, the wind-up move gets
            // 0.8 and 0, the warning sprite 1.1 and 0, the white flash 0.01 and 1, and the lunge
            // attackSpeed and 0.2.
            PlayAttackTell attackTell = new PlayAttackTell(this, 0.2f, (anticipationTime * 0.8f) - 0.2f, ActionGroup.AttackAnimation, false, Easing.EaseType.Linear);
            Move backMove = new Move(-transform.forward, attackBackForce, new Vector3(1, 0, 1), enemyModel.gameObject, anticipationTime * 0.8f, 0, ActionGroup.AttackAnimation,
               true, Easing.EaseType.SquareRoot);
            ShowFor warnForAttack = new ShowFor(lungeAttackSignifier.gameObject, anticipationTime + 0.1f, 0f, ActionGroup.AttackAnimation, false, Easing.EaseType.Linear);
            ChangeColor attackWarn = new ChangeColor(MasterAI.EnemyWarnLightColor, MasterAI.EnemyWarnHardColor, 0, 1,
                SetLungeWarnColor, anticipationTime, 0f, ActionGroup.AttackAnimation, false, Easing.EaseType.Sin);
            ChangeColor attackStart = new ChangeColor(MasterAI.EnemyWarnHardColor, Color.white, 0.75f, 0.75f,
                SetLungeWarnColor, 0.01f, anticipationTime, ActionGroup.AttackAnimation, false, Easing.EaseType.Sin);
            MakeDamageBox damageBox = new MakeDamageBox(enemyModel.gameObject, attackSpeed, data, attackCenter, attackSize,
               LayerMask.NameToLayer("EnemyHit"), 0, ActionGroup.AttackAnimation, false, Easing.EaseType.Linear);
            // Adds attackBackForce so the lunge also covers the ground lost in the wind-up; the
            // final move returns the model to the position captured here.
            Move moveAction = new Move(transform.forward, attackForce + attackBackForce, new Vector3(1, 0, 1), enemyModel.gameObject, attackSpeed,
                anticipationTime * 0.2f, ActionGroup.AttackAnimation, true, Easing.EaseType.SquareRoot);
            Move returnPosAction = new Move(gameObject.transform.position, enemyModel.gameObject, 0.2f, 0, ActionGroup.AttackAnimation,
                false, Easing.EaseType.Linear);

            actionList.Add(attackTell);

            actionList.Add(warnForAttack);
            actionList.Add(attackWarn);

            actionList.Add(attackStart);
            actionList.Add(backMove);

            actionList.Add(damageBox);
            actionList.Add(moveAction);
            actionList.Add(returnPosAction);

            eyeMaterial.SetColor("_Eyes", MasterAI.EnemyWarnHardColor);
            base.Attack();
        }
        else if (actionList.IsEmptyOfType(ActionGroup.AttackAnimation))
        {
            attacking = false;
            eyeMaterial.SetColor("_Eyes",Color.white);
        }

        return attacking;
    }

    private void SetLungeWarnColor(Color newColor, float newAlpha)
    {
        // The sprite is hidden when alpha reaches 0 and shown otherwise, so the 0 to 1 warning
        // fade starts hidden.
        newColor.a = newAlpha;

        lungeAttackSignifier.color = newColor;

        if (newAlpha <= 0)
        {
            lungeAttackSignifier.gameObject.SetActive(false);
        }
        else
        {
            lungeAttackSignifier.gameObject.SetActive(true);
        }
    }

    public override void AttackEnd()
    {
        if (stunTimer > 0)
        {
            return;
        }

        // Leaves the body drifting forward at attackBackForce after the lunge.
        GetComponent<Rigidbody>().velocity = transform.forward * attackBackForce;
        base.AttackEnd();
    }

    public override void OnTakeDamage(DamageData data)
    {
        base.OnTakeDamage(data);

        if (health <= 0)
        {
            AudioManager.PlayRandom(audioEncounter, deathVoice, 1f);
            OnDeath(data);
        }
        else
        {
            PlayDamageAudio(0, 0.2f, 0.5f);

            //if we are not being hit while knocked already
            if (!alreadyKnocked)
            {
                // Hitstun and knockdown build up only here. Once knockdownVal makes
                // IsKnockdownReady true and the hit allows it, OnKnockdown runs instead of
                // PostKnockDown.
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

        HitCall(data);
        // Any hit resets the eyes to white, cancelling the warning color set by Attack.
        eyeMaterial.SetColor("_Eyes", Color.white);
    }

    void OnDrawGizmos()
    {
    }
}
