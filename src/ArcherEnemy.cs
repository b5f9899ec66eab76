/*
 * Ranged enemy that marks "seePlayer" on its behaviour tree blackboard when the player is within
 * range, then aims and fires one projectile. Aim is called repeatedly: it turns toward the
 * player's predicted position, recolors a line that previews the shot, and returns true once the
 * timer runs out. SetLineColor drives both the line gradient and the "_Eyes" material color, and
 * attacking, cancelling the aim or dying clears both.
 */
using ActionSystem;
using System;
using UnityEngine;

public class ArcherEnemy : Enemy
{
    [Header("References")]
    [SerializeField] Transform firePos;
    public float range;
    public GameObject projectile;

    [Header("Projectile Effects")]
    public LineRenderer targetLine;

    [SerializeField] private ParticleSystem chargeParticles;

    [Space]

    private float projectileDistance;
    public float bulletForce = 10;

    public float shootTime = 2;
    public float movementForce = 5;

    public bool usingLineSight;

    private float timer;

    public override void Start()
    {
        base.Start();
        timer = shootTime;

        // The bullet flies at bulletForce and is destroyed after 2 seconds, so the preview line is
        // as long as the bullet's reach: bulletForce 10 gives 20 units.
        projectileDistance = 2 * bulletForce;

        targetLine.startColor = Color.clear;
        targetLine.endColor = Color.clear;
        targetLine.SetPosition(0, firePos.position);
    }

    public override void FixedUpdate()
    {
        if (!inEntry)
        {
            if (Vector3.Distance(player.transform.position, transform.position) <= range)
            {
                tree.bb.UpdateValue("seePlayer", true);
            }

            Idle();
            // Replays the first clip whenever the encounter source falls silent; Attack stops it
            // to play an attack voice instead.
            if (!audioEncounter.isPlaying)
            {
                audioEncounter.clip = sounds[0];
                audioEncounter.Play();
            }
        }

        base.FixedUpdate();
    }

    public override bool Attack()
    {
        chargeParticles.Stop();

        var newBullet = Instantiate(projectile, transform.position, Quaternion.identity);
        newBullet.GetComponent<Rigidbody>().velocity = transform.forward.normalized * bulletForce;
        newBullet.GetComponent<Projectile>().SetDamageData(GetAttackData(0));
        Destroy(newBullet, 2);

        base.Attack();
        SetLineColor(Color.clear, Color.clear, 0);

        audioEncounter.Stop();
        AudioManager.PlayRandom(audioEncounter, attackVoice, 1f);

        return false;
    }

    public override bool Attack2()
    {
        // Random horizontal push: each axis lies in [-1, 1] and is scaled by 5, so the speed can
        // reach about 7.07.
        GetComponent<Rigidbody>().velocity = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f)) * 5f;
        return false;
    }

    public override bool Aim()
    {
        Stop();
        if (IsKnockedDown)
        {
            return false;
        }

        // Leads the player by 0.3 of their move direction. The vector points from that spot back
        // to the archer, which is why -lookDir is used below, and y is zeroed so turning stays
        // level.
        Vector3 lookDir = transform.position - (player.transform.position + player.GetComponent<Player>().MoveDir * 0.3f);
        lookDir.y = 0;
        lookDir.Normalize();

        if(chargeParticles.isStopped)
        {
            chargeParticles.Play();
        }

        // Tracking phase. With shootTime 2, the archer turns at 1 radian per second while timer is
        // above 0.4, and the line alpha rises from 0 toward 0.4.
        if (timer > shootTime / 5)
        {
            Vector3 s = Vector3.RotateTowards(transform.forward, -lookDir, 1 * Time.deltaTime, 0);
            transform.rotation = Quaternion.LookRotation(s);
            SetLineColor(MasterAI.EnemyWarnLightColor, MasterAI.EnemyWarnLightColor, (shootTime - timer) / shootTime / 2);
        }
        else
        {
            // Locked phase with no more turning. White (red channel 1) gives way to the hard
            // warning color, and once timer falls under shootTime/8 only white is set.
            if (targetLine.startColor.r != 1 || timer < shootTime / 8)
            {
                SetLineColor(Color.white, Color.white, 0.75f);

            }
            else
            {
                SetLineColor(MasterAI.EnemyWarnHardColor, MasterAI.EnemyWarnHardColor, 0.75f);
            }

        }

        targetLine.SetPosition(1, transform.forward * projectileDistance + transform.position);
        targetLine.SetPosition(0, firePos.position);

        timer -= Time.deltaTime;

        // Returns true exactly once per countdown and rearms the timer for the next aim.
        if(timer <= 0)
        {
            timer = shootTime;
            return true;
        }
        else
        {
            return false;
        }
    }

    public override void AimCancel()
    {
        base.AimCancel();
        SetLineColor(Color.clear, Color.clear, 0);
    }

    public override void OnDeath(DamageData data)
    {
        base.OnDeath(data);

        SetLineColor(Color.clear, Color.clear, 0);
    }

    public override void OnWakeUp()
    {
        base.OnWakeUp();

        targetLine.SetPosition(0, firePos.position);
    }

    private void SetLineColor(Color startColor, Color endColor, float alpha)
    {
        // With usingLineSight off, both alpha keys are 0, so the line stays hidden while the eye
        // color still changes.
        if (usingLineSight)
        {
            Gradient gradient = new Gradient();
            gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(startColor, 0.0f), new GradientColorKey(endColor, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(alpha, 0.0f), new GradientAlphaKey(alpha, 1.0f) });
            targetLine.colorGradient = gradient;
        }
        else
        {
            Gradient gradient = new Gradient();
            gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(startColor, 0.0f), new GradientColorKey(endColor, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(0f, 0.0f), new GradientAlphaKey(0f, 1.0f) });
            targetLine.colorGradient = gradient;
        }

        enemyMaterial.SetColor("_Eyes", startColor);
    }

    public override void OnTakeDamage(DamageData data)
    {
        // Hits after death are ignored, so the death voice and OnDeath don't repeat.
        if (IsDead)
        {
            return;
        }

        base.OnTakeDamage(data);

        if (health <= 0)
        {
            AudioManager.PlayRandom(audioEncounter, deathVoice, 0.75f);
            OnDeath(data);
        }
        else
        {
            PlayDamageAudio(0, 0.2f, 0.5f);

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

        HitCall(data);
        chargeParticles.Stop();
    }

    public override bool CompleteEntry()
    {
        // The target pitch is the current pitch negated, and RotateTowards moves at most 5 degrees
        // per call. So 30 becomes 25, then 20, and entry completes once the x angle is under 5.
        var rotateTo = Quaternion.Euler(new Vector3((transform.eulerAngles.x * -1), 0, 0));
        transform.eulerAngles = Quaternion.RotateTowards(transform.rotation, rotateTo, 5).eulerAngles;
        if (Mathf.Abs(transform.eulerAngles.x) < 5)
        {
            base.CompleteEntry();
            return true;
        }

        return false;
    }
}
