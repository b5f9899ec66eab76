/*
 * Checks the player's movement, dodge, attacks, mode swap, damage, death and respawn, overkrill,
 * taunt and hit stop. Each test drives Play's commands and waits in the loaded level, then reads
 * the player, its components and the scene. Alone starts the level with every enemy removed. Tests
 * that need a target use Play.ToLevel and InReach, which moves the level's enemy 2 units in front
 * of the player. Hit builds the DamageData that the damage tests pass straight to OnTakeDamage.
 */
using UnityEngine;
using Xunit;

public class PlayerTests
{
    static Player Alone()
    {
        return Play.ToLevelAlone();
    }

    /// <summary>
    /// Every Hit carries knockback speed 2 and combo score value 1; only damage and sender vary.
    /// </summary>
    static DamageData Hit(float damage, GameObject sender)
    {
        return new DamageData { damage = damage, sender = sender, knockbackSpeed = 2f, comboScoreValue = 1 };
    }

    [Fact]
    public void MoveTurnsTowardTheMotionStopsAndFallingKills()
    {
        Player player = Alone();
        Rigidbody rb = player.GetComponent<Rigidbody>();
        Play.Do("move 1 0");
        Play.Wait(0.25f);
        float turned = Vector3.Angle(Vector3.forward, player.transform.forward);
        // After 0.25 s of moving right the facing has turned only 35–55° from forward, so the turn
        // is gradual; by 0.75 s the speed along x is 10 and the facing is within 1° of right.
        Assert.InRange(turned, 35f, 55f);
        Play.Wait(0.5f);
        Assert.Equal(10f, rb.velocity.x, 1);
        Assert.True(Vector3.Angle(Vector3.right, player.transform.forward) < 1f);
        Play.Do("move 0 0");
        Play.Wait(0.5f);
        Assert.Equal(0f, rb.velocity.magnitude, 2);
        player.transform.position = new Vector3(0f, -25f, 0f);
        Play.Wait(0.1f);
        Assert.True(player.dead);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void DodgeDashesInvulnerablyAndAPerfectDodgeStunsTheAttacker()
    {
        Player player = Play.ToLevel();
        Enemy enemy = Play.Find<Enemy>();
        Rigidbody rb = player.GetComponent<Rigidbody>();
        Play.Do("dodge");
        Assert.True(player.Dash.IsDashing);
        Assert.True(player.isInvulnerable);
        Assert.InRange(rb.velocity.magnitude, 29f, 31f);
        Assert.True(player.GetComponent<KrillAfterImagePool>().enabled);
        player.OnTakeDamage(Hit(1f, enemy.gameObject));
        // A hit landing mid-dash leaves health full and, 0.1 s later, has spawned the perfect
        // dodge effect and knocked the sender down.
        Assert.Equal(player.healthMax, player.health);
        Play.Wait(0.1f);
        Assert.NotNull(GameObject.Find("PerfectDodgeVFX(Clone)"));
        Assert.True(enemy.IsKnockedDown);
        // The stun's hit stop slows time, so the dash ends later in real time.
        Play.Wait(1f);
        Assert.False(player.Dash.IsDashing);
        Assert.False(player.isInvulnerable);
        Assert.Empty(EngineHost.Errors);
    }

    // The level's enemy, put just in front of the player.
    static Enemy InReach(Player player)
    {
        Enemy enemy = Play.Find<Enemy>();
        enemy.transform.position = player.transform.position + player.transform.forward * 2f;
        return enemy;
    }

    [Fact]
    public void SoloAttackComboStepsThroughItsStagesAndRewardsHits()
    {
        Player player = Play.ToLevel();
        Enemy enemy = InReach(player);
        player.krill = 50f;
        float health = enemy.health;
        Play.Do("attack");
        Assert.Equal(1, player.Attack.Stage);
        Assert.NotNull(GameObject.Find("DamageSwordSolo(Clone)"));
        Play.Wait(0.4f);
        // One swing, one hit.
        Assert.Equal(health - 1f, enemy.health);
        Play.Do("attack");
        Assert.Equal(2, player.Attack.Stage);
        Play.Wait(0.4f);
        Assert.Equal(health - 2f, enemy.health);
        Play.Do("attack");
        // The third press puts Stage back to 0: the first two presses reach stages 1 and 2, and
        // the third ends the combo.
        Assert.Equal(0, player.Attack.Stage);
        Play.Wait(0.6f);
        Assert.True(enemy.health < health);
        // By then the hits have raised krill above the 50 set at the start and added combo score
        // and Solo telemetry.
        Assert.True(player.krill > 50f);
        Assert.True(player.GetComponent<ComboManager>().score > 0f);
        Assert.True(TelemetrySystem.instance.FindDataPointFloat("Damage Dealt By Player in Solo Mode").Data > 0f);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ComboStageResetsWhenIdle()
    {
        Player player = Alone();
        Play.Do("attack");
        Assert.Equal(1, player.Attack.Stage);
        Play.Wait(0.5f);
        // Stage 1 still holds 0.5 s after the swing and is back to 0 by 1.5 s, so the idle reset
        // falls between those times.
        Assert.Equal(1, player.Attack.Stage);
        Play.Wait(1f);
        Assert.Equal(0, player.Attack.Stage);
    }

    [Fact]
    public void OnlyTheLastSwingsSwordFollowsThePlayersHitstop()
    {
        Player player = Alone();
        Play.Do("attack");
        Play.Wait(0.6f);
        // Counts OnChangeHitstop's handlers after one swing; four more swings leave that count
        // unchanged, so the swings leave no extra handler behind.
        int handlers = player.OnChangeHitstop.GetInvocationList().Length;
        for (int i = 0; i < 4; i++)
        {
            Play.Do("attack");
            Play.Wait(0.6f);
        }
        Assert.Equal(handlers, player.OnChangeHitstop.GetInvocationList().Length);
    }

    [Fact]
    public void TheKrillGaugeStartsAtThePlayersKrill()
    {
        Player player = Alone();
        // Compared exactly, with no wait for a fill animation: the gauge shows krill over
        // trueKrillMax from the start.
        Assert.Equal(player.krill / player.trueKrillMax, GameObject.Find("Gauge Fill").GetComponent<UnityEngine.UI.Image>().fillAmount);
    }

    [Fact]
    public void SwarmAttackSwingsTheSwarmSword()
    {
        Player player = Play.ToLevel();
        Play.Do("mode_swap");
        Enemy enemy = InReach(player);
        float health = enemy.health;
        Play.Do("attack");
        Assert.NotNull(GameObject.Find("DamageSwordSwarm(Clone)"));
        // In Swarm the attack spawns only the swarm sword, never the solo one.
        Assert.Null(GameObject.Find("DamageSwordSolo(Clone)"));
        Play.Wait(0.6f);
        Assert.True(enemy.health < health);
        Assert.True(TelemetrySystem.instance.FindDataPointFloat("Damage Dealt By Player in Swarm Mode").Data > 0f);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ASwarmAttackShowsItsVolumeForASecond()
    {
        Alone();
        Play.Do("mode_swap");
        Play.Do("attack");
        MeshRenderer volume = Play.Find<SwarmAttackConstruct>().GetComponent<MeshRenderer>();
        Assert.True(volume.enabled);
        // The attack's volume shows at 6 x 2 x 6 and is hidden again within 1.5 s.
        Assert.Equal(new Vector3(6f, 2f, 6f), volume.transform.localScale);
        Play.Wait(1.5f);
        Assert.False(volume.enabled);
        Assert.Empty(EngineHost.Errors);
    }

    static float SwarmDistance(Player player)
    {
        float sum = 0f;
        AI.Flocking.Boid[] boids = Object.FindObjectsOfType<AI.Flocking.Boid>();
        foreach (var boid in boids) sum += Vector3.Distance(boid.transform.position, player.transform.position);
        // Mean distance from every boid to the player; with no boids it is 0/0, NaN, which fails
        // the range checks that use it.
        return sum / boids.Length;
    }

    [Fact]
    public void ModeSwapSwitchesMapsColliderLabelAndSwarmFollowing()
    {
        Player player = Alone();
        PlayerController pc = PlayerController.Instance;
        TMPro.TMP_Text label = Play.Find<ModeLabel>().GetComponent<TMPro.TMP_Text>();
        BoxCollider box = player.GetComponent<BoxCollider>();
        Play.Do("mode_swap");
        Assert.Equal(PlayerController.ControlType.Swarm, pc.ActiveControl);
        Assert.Equal("Mode: Swarm", label.text);
        Vector3 swarmSize = box.size;
        player.transform.position = new Vector3(20f, 0f, 0f);
        Play.Wait(3f);
        // Moved 20 units away in Swarm, the boids close to a mean distance under 4 within 3 s.
        Assert.True(SwarmDistance(player) < 4f);
        Play.Do("mode_swap");
        Assert.Equal(PlayerController.ControlType.Solo, pc.ActiveControl);
        Assert.Equal("Mode: Solo", label.text);
        // The Solo collider is one twentieth as wide as the Swarm one recorded before.
        Assert.Equal(swarmSize.x / 20f, box.size.x, 3);
        player.transform.position = new Vector3(-20f, 0f, 0f);
        Play.Wait(3f);
        // In Solo the swarm holds its static target, pulled no closer than the auto-return distance.
        Assert.InRange(SwarmDistance(player), 8f, 18f);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void HitsHurtWithIFramesAndKnockback()
    {
        Player player = Alone();
        GameObject attacker = Build.Obj("Attacker", player.transform.position + Vector3.forward * 2f);
        player.OnTakeDamage(Hit(1f, attacker));
        Assert.Equal(player.healthMax - 1f, player.health);
        Play.Wait(0.1f);
        // The attacker stands 2 units along +z, and 0.1 s after the hit the player moves toward
        // -z, away from it.
        Assert.True(player.GetComponent<Rigidbody>().velocity.z < 0f);
        player.OnTakeDamage(Hit(1f, attacker));
        // A second hit 0.1 s after the first costs nothing, while one 0.5 s after the first lands,
        // so the invulnerable window ends in between.
        Assert.Equal(player.healthMax - 1f, player.health);
        Play.Wait(0.4f);
        player.OnTakeDamage(Hit(1f, attacker));
        Assert.Equal(player.healthMax - 2f, player.health);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void SwarmShieldTakesOneHitThenRecharges()
    {
        Player player = Alone();
        Play.Do("mode_swap");
        player.OnTakeDamage(Hit(1f, null));
        // In Swarm the first hit is absorbed; one 0.5 s later costs 1 health, and after 5.5 s more
        // the shield is back to absorb the next.
        Assert.Equal(player.healthMax, player.health);
        Play.Wait(0.5f);
        player.OnTakeDamage(Hit(1f, null));
        Assert.Equal(player.healthMax - 1f, player.health);
        Play.Wait(5.5f);
        player.OnTakeDamage(Hit(1f, null));
        Assert.Equal(player.healthMax - 1f, player.health);
    }

    [Fact]
    public void DeathHidesTheHudBlacksOutAndRespawnsAtTheCheckpoint()
    {
        Player player = Alone();
        GameObject gauge = GameObject.Find("Krill Gauge Background");
        Vector3 checkpoint = player.GetComponent<CheckpointManager>().currentCheckpoint;
        player.transform.position = new Vector3(5f, 0f, 5f);
        player.OnTakeDamage(Hit(100f, null));
        Assert.True(player.dead);
        Assert.False(gauge.activeSelf);
        // The death's hit stop holds time at a tenth for 2 s, then the 3 s respawn runs on.
        Play.Wait(4.7f);
        // Respawn therefore falls between 4.7 s and 5.3 s after the killing hit, with the blackout
        // full just before it.
        Assert.True(player.dead);
        Assert.True(player.GetComponent<CheckpointManager>().blackout.color.a >= 1f);
        Play.Wait(0.6f);
        Assert.False(player.dead);
        Assert.True(gauge.activeSelf);
        Assert.Equal(player.healthMax, player.health);
        // Respawn restores the gauge and full health and puts the player within 0.5 units of the
        // checkpoint read before death.
        Assert.True(Vector3.Distance(checkpoint, player.transform.position) < 0.5f);
        // The mode label still names the control type, before and after the next swap.
        TMPro.TMP_Text label = Play.Find<ModeLabel>().GetComponent<TMPro.TMP_Text>();
        Assert.Equal("Mode: Solo", label.text);
        Play.Do("mode_swap");
        Assert.Equal("Mode: Swarm", label.text);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void OverkrillFillsFromHitsThenRechargesKrillAndBlocksDamageUntilItEnds()
    {
        Player player = Alone();
        Play.Do("overkrill");
        // At the level's start the command leaves overkrill off; after fifteen dealt hits of
        // damage 1 and combo value 1 the same command turns it on.
        Assert.False(player.overkrill);
        for (int i = 0; i < 15; i++) player.OnDealDamage(new DamageData { damage = 1f, comboScoreValue = 1 });
        Play.Do("overkrill");
        Assert.True(player.overkrill);
        Play.Wait(0.5f);
        Assert.Equal("OVERKRILL", Play.Find<TextSlamManager>().GetComponentInChildren<TMPro.TMP_Text>().text);
        player.krill = 10f;
        Play.Wait(1f);
        // During overkrill, krill climbs from 10 to above 20 within a second, and a 3 damage hit
        // leaves health full.
        Assert.True(player.krill > 20f);
        player.OnTakeDamage(Hit(3f, null));
        Assert.Equal(player.healthMax, player.health);
        Play.Wait(10f);
        // Within 10 s more, overkrill has ended and the same hit costs 3 health.
        Assert.False(player.overkrill);
        player.OnTakeDamage(Hit(3f, null));
        Assert.Equal(player.healthMax - 3f, player.health);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void SassShowsATauntBubbleOverThePlayerThenRemovesIt()
    {
        Player player = Alone();
        Play.Do("sass");
        SassBubble bubble = Play.Find<SassBubble>();
        Assert.NotNull(bubble);
        Play.Wait(1f);
        // The taunt bubble appears at once, has text after 1 s and is gone by 7 s.
        Assert.False(string.IsNullOrEmpty(bubble.GetComponentInChildren<TMPro.TMP_Text>().text));
        Play.Wait(6f);
        Assert.Null(Play.Find<SassBubble>());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void HitStopSlowsTimeByItsWeightAndSlowsTheTargetsActions()
    {
        Player player = Play.ToLevel();
        Enemy enemy = Play.Find<Enemy>();
        enemy.OnTakeDamage(new DamageData { damage = 1f, sender = player.gameObject, hitstopWeight = 0.5f, hitstopLength = 0.5f });
        Play.Wait(1f / 30f);
        // After one 1/30 s wait, a weight 0.5 hit stop has halved timeScale and set fixedDeltaTime
        // to 0.02 × 0.5 = 0.01 s, scaling the 0.02 s step the test takes as normal.
        Assert.Equal(0.5f, Time.timeScale, 3);
        Assert.Equal(0.02f * 0.5f, Time.fixedDeltaTime, 4);
        var actions = (ActionSystem.ActionList)Build.Get(enemy, "actionList");
        // The enemy's action list, read through Build.Get, runs at the same 0.5 scalar; 0.6 s
        // later both it and timeScale are back at 1.
        Assert.Equal(0.5f, actions.TimeScalar, 3);
        Play.Wait(0.6f);
        Assert.Equal(1f, Time.timeScale, 3);
        Assert.Equal(1f, actions.TimeScalar, 3);
        Assert.Empty(EngineHost.Errors);
    }
}
