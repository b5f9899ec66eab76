// The enemies in the level: behaviour trees, engagement rings, hurt and death, each kind, the boss and entry.
using System.Linq;
using System.Threading.Tasks;
using AI;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests drive enemies directly through OnTakeDamage, MasterAI calls and attack methods, and read
/// state by member or child name through Build.Get and Build.Find where the tests need it.
/// </summary>
public class EnemyTests
{
    // The level with only the given kind left (the others die of one lethal hit) and the player 6 units in front of it.
    static T Alone<T>(out Player player) where T : Enemy
    {
        player = Play.ToLevel();
        // The other kinds take a lethal hit, and the 3 s wait lets their deaths play out before
        // Play.Find looks up the one left.
        foreach (Enemy other in Object.FindObjectsOfType<Enemy>().Where(e => !(e is T))) other.OnTakeDamage(new DamageData(100f));
        Play.Wait(3f);
        T enemy = Play.Find<T>();
        // Six units along the enemy's forward vector puts the player straight ahead of it.
        player.transform.position = enemy.transform.position + enemy.transform.forward * 6f;
        return enemy;
    }

    // What the given kind's hits have taken off the player (the player may have died and respawned since).
    static float DamageBy(string kind) => TelemetrySystem.instance.FindDataPointFloat("Damage Dealt By " + kind + " Enemy").Data;

    /// <summary>
    /// The tree is read by its member name so tests can check its bb flags, such as stun and
    /// seePlayer.
    /// </summary>
    static BehaviorTree TreeOf(Enemy e) => (BehaviorTree)Build.Get(e, "tree");

    static DamageData Hit(float damage, float knockdown = 0f, bool heavy = false)
    {
        return new DamageData(damage, heavy) { knockdown = knockdown };
    }

    static Enemy Spawn(GameObject prefab, Vector3 at, string name)
    {
        Enemy e = Object.Instantiate(prefab, at, Quaternion.identity).GetComponent<Enemy>();
        e.name = name;
        // entryLocation is the spawn point itself, so the enemy starts where its entry would end;
        // the far basic's check at -30 relies on this.
        e.entryLocation = at;
        return e;
    }

    // The player walks into the boss arena: the encounter spawns the boss 10 units above its point.
    static BossEnemy EnterArena()
    {
        Player player = Play.ToLevel();
        // Every enemy is killed first so that only the boss remains to be found.
        foreach (Enemy other in Object.FindObjectsOfType<Enemy>()) other.OnTakeDamage(new DamageData(100f));
        Play.Wait(3f);
        // z -50 is the boss arena's trigger; 0.1 s later the encounter has spawned the boss.
        player.transform.position = new Vector3(0f, 0f, -50f);
        Play.Wait(0.1f);
        return Play.Find<BossEnemy>();
    }

    [Fact]
    public void EachEnemyRunsItsOwnCopyOfItsKindsTree()
    {
        Player player = Play.ToLevel();
        Enemy near = Play.Find<BasicEnemy>();
        // The far basic sits out of the player's sight at z -30.
        Enemy far = Spawn(Enemies.Basic, new Vector3(0f, 0f, -30f), "Far Basic");
        Play.Wait(1f);
        BehaviorTree mine = TreeOf(near), other = TreeOf(far);
        Assert.NotSame(mine, other);
        // Separate tree and root instances keep one enemy's state from leaking into another's.
        Assert.NotSame(mine.GetRoot(), other.GetRoot());
        Assert.True(mine.bb.GetBool("seePlayer"));
        // The near enemy sees the player and closes within 3 units, while the far one neither sees
        // it nor leaves its spawn.
        Assert.False(other.bb.GetBool("seePlayer"));
        Assert.True(Vector3.Distance(near.transform.position, player.transform.position) < 3f);
        Assert.Equal(new Vector3(0f, 0f, -30f), far.transform.position);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ProxyParametersReachTheNodesAndCompositesFollowTheirChildren()
    {
        // Repeater x3 of a 0.1 s wait, then an inverted empty sequence (complete, inverted to failed).
        BehaviorTree tree = new BehaviorTree(Enemies.Tree("Rules",
            Enemies.Node(TreeNode.BTNodeClasses.C_Sequence, 1, 3),
            new BT_ProxyData { nodeClass = TreeNode.BTNodeClasses.D_Repeater, childrenRef = { 2 }, intParam = new() { 3 } },
            Enemies.Leaf(TreeNode.BTNodeClasses.L_Wait, ("Timer", 0.1f)),
            Enemies.Node(TreeNode.BTNodeClasses.D_Inverter, 4),
            Enemies.Node(TreeNode.BTNodeClasses.C_Sequence)).Tree);
        TreeNode root = tree.GetRoot();
        root.Start();
        int ticks = 0;
        TreeNode.NodeState state;
        while ((state = root.Update(0.05f)) == TreeNode.NodeState.Working) ticks++;
        Assert.Equal(TreeNode.NodeState.Failed, state);
        Assert.Equal(6, ticks); // 3 waits of 0.1 s; the next tick runs the inverter and fails the sequence
    }

    [Fact]
    public void ABusyRingKeepsTheSecondEnemyWaiting()
    {
        Player player = Play.ToLevel();
        Enemy first = Play.Find<BasicEnemy>();
        Enemy second = Spawn(Enemies.Basic, new Vector3(3f, 0f, 3f), "Second Basic");
        // The loop polls for up to 3 s (60 × 0.05) until a basic enemy appears in the ring string.
        for (int i = 0; i < 60 && !MasterAI.RingString.Contains("Basic"); i++) Play.Wait(0.05f);
        // Either enemy may reach the ring first, so the roles come from whichever one MasterAI
        // admitted.
        Enemy engaged = MasterAI.CanTargetPlayer(first) ? first : second, waiting = engaged == first ? second : first;
        Assert.False(MasterAI.CanTargetPlayer(waiting));
        Assert.Contains(engaged.ToString(), MasterAI.RingString);
        // A hit takes the engaged enemy out of the ring, so the waiting one may come in.
        engaged.OnTakeDamage(Hit(1f));
        Assert.True(MasterAI.CanTargetPlayer(waiting));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public async Task TargetingQueuesThenAdmitsAndBlocksAFullRing()
    {
        Play.ToLevel();
        // The start's enemy is killed so that it does not target the player.
        Play.Find<BasicEnemy>().OnTakeDamage(new DamageData(100f));
        // Out of everyone's sight, so only these calls target the player.
        Enemy close1 = Spawn(Enemies.Basic, new Vector3(0f, 0f, -30f), "Close 1"), close2 = Spawn(Enemies.Basic, new Vector3(0f, 0f, 30f), "Close 2");
        Enemy mid1 = Spawn(Enemies.Heavy, new Vector3(30f, 0f, 0f), "Mid 1"), mid2 = Spawn(Enemies.Heavy, new Vector3(-30f, 0f, 0f), "Mid 2");
        Play.Wait(0.5f);
        MasterAI.LoadTargetData(3, 1, 1, 1);
        // The first call queues the enemy; after 0.3 s the same call admits it.
        Assert.Equal(MasterAI.TargetingState.Waiting, MasterAI.TargetPlayer(close1));
        Play.Wait(0.3f);
        Assert.Equal(MasterAI.TargetingState.Finished, MasterAI.TargetPlayer(close1));
        // While the first enemy is in the ring, the second one's call fails.
        Assert.Equal(MasterAI.TargetingState.Failed, MasterAI.TargetPlayer(close2));
        // Two Mid agents queue at once: the second is logged and not queued, and the first gets the ring.
        Assert.Equal(MasterAI.TargetingState.Waiting, MasterAI.TargetPlayer(mid1));
        // The second call runs on a worker thread with a 5 s limit, so a call that blocks fails
        // the Same check instead of hanging the test.
        Task<MasterAI.TargetingState> second = Task.Run(() => MasterAI.TargetPlayer(mid2));
        Assert.Same(second, await Task.WhenAny(second, Task.Delay(5000)));
        Assert.Equal(MasterAI.TargetingState.Waiting, await second);
        Play.Wait(0.3f);
        // Asked again once the wait is over, ahead of the first, the second still waits.
        Assert.Equal(MasterAI.TargetingState.Waiting, MasterAI.TargetPlayer(mid2));
        Assert.Equal(MasterAI.TargetingState.Finished, MasterAI.TargetPlayer(mid1));
        Assert.Equal(MasterAI.TargetingState.Failed, MasterAI.TargetPlayer(mid2));
        // Stopping the first enemy's targeting frees its place in the ring for the second.
        MasterAI.StopTargeting(close1);
        Assert.True(MasterAI.CanTargetPlayer(close2));
    }

    [Fact]
    public void AHitAfterTheRingsAreResetLeavesTheirCapsWhole()
    {
        Play.ToLevel();
        Play.Find<BasicEnemy>().OnTakeDamage(new DamageData(100f));
        Enemy first = Spawn(Enemies.Basic, new Vector3(0f, 0f, -30f), "First"), second = Spawn(Enemies.Basic, new Vector3(0f, 0f, 30f), "Second");
        Play.Wait(0.5f);
        // The first enemy queues and, after 0.3 s, enters the ring.
        MasterAI.TargetPlayer(first);
        Play.Wait(0.3f);
        Assert.Equal(MasterAI.TargetingState.Finished, MasterAI.TargetPlayer(first));
        // An encounter's end resets the rings; the enemy that was in one is hit later and comes back.
        MasterAI.ResetTargeting();
        // The hit takes first out of a ring that the reset has already emptied.
        first.OnTakeDamage(Hit(1f));
        MasterAI.TargetPlayer(first);
        Play.Wait(0.3f);
        // The first enemy's return uses the ring's one place.
        Assert.Equal(MasterAI.TargetingState.Finished, MasterAI.TargetPlayer(first));
        // The second enemy still cannot target, so the reset and the hit together did not open a
        // second place.
        Assert.False(MasterAI.CanTargetPlayer(second));
    }

    [Fact]
    public void AnEnemysSteerIsCappedSoItCurvesTowardAFarPoint()
    {
        Play.ToLevel();
        Enemy heavy = Play.Find<HeavyEnemy>();
        Rigidbody body = heavy.GetComponent<Rigidbody>();
        // A sideways velocity of 3 is set before steering toward a point 100 units ahead.
        body.velocity = new Vector3(3f, 0f, 0f);
        heavy.MoveTowards(heavy.transform.position + new Vector3(0f, 0f, 100f), 1f, 3f, false, 0.5f);
        // The steer (at most 5) adds to the sideways motion, so the new heading is well off the point's.
        Assert.True(Vector3.Angle(Vector3.forward, body.velocity) > 25f);
    }

    [Fact]
    public void HitsHurtAndStunAndTheLastOneKills()
    {
        Player player = Play.ToLevel();
        Enemy enemy = Play.Find<BasicEnemy>();
        // The player's first attack lands on the start's basic enemy, which stands in front of it.
        Play.Do("attack");
        Play.Wait(0.2f);
        // The enemy's health falls below 10, the health a basic enemy starts with.
        Assert.True(enemy.health < 10f);
        Assert.True(enemy.stunTimer > 0f);
        Assert.True(TreeOf(enemy).bb.GetBool("stun"));
        Assert.True(Build.Find(enemy.gameObject, "Fill").GetComponent<UnityEngine.UI.Image>().fillAmount < 1f);
        // The lethal hit is sent by the player.
        enemy.OnTakeDamage(new DamageData(100f) { sender = player.gameObject });
        Assert.True(enemy.IsDead);
        Assert.False(enemy.GetComponent<Collider>().enabled);
        Play.Wait(1.5f);
        // After death the enemy rises above y 3, and within 2.5 s it is destroyed, which Unity's
        // == null reports.
        Assert.True(enemy.transform.position.y > 3f);
        Play.Wait(1f);
        Assert.True(enemy == null);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void EachDyingEnemysEyeFadesItsOwnCopy()
    {
        Play.ToLevel();
        Enemy first = Play.Find<BasicEnemy>();
        Enemy second = Spawn(Enemies.Basic, new Vector3(0f, 0f, -30f), "Second");
        Play.Wait(0.1f);
        // The first enemy dies and its eye has 2.5 s to fade.
        first.OnTakeDamage(new DamageData(100f));
        Play.Wait(2.5f);
        // The first one's faded eye leaves the next one's whole when it dies.
        second.OnTakeDamage(new DamageData(100f));
        // Renderer.material gives each renderer its own material instance, so a _Visibility of 1
        // on the second enemy as it starts to die shows the first fade touched only the first
        // one's copy.
        Assert.Equal(1f, Build.Find(second.gameObject, "Eyes").GetComponent<MeshRenderer>().material.GetFloat("_Visibility"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void StunAndKnockdownThresholds()
    {
        Play.ToLevel();
        Enemy enemy = Play.Find<BasicEnemy>();
        // Knockdown 5 with no hit stun gives no stun, and the knockdown bar is not yet full.
        enemy.OnTakeDamage(Hit(1f, 5f) with { hitStun = 0f });
        Assert.Equal(0f, enemy.stunTimer);
        Assert.False(enemy.IsKnockdownReady);
        // Adding 1 makes 6, a full bar as the FastEnemy check below shows. Because this hit cannot
        // knock down, the enemy is only ready, and it is stunned.
        enemy.OnTakeDamage(Hit(1f, 1f) with { canKnockdown = false });
        Assert.True(enemy.IsKnockdownReady);
        Assert.False(enemy.IsKnockedDown);
        Assert.True(enemy.stunTimer > 0f);
        // The next hit carries no knockdown of its own but sets off the ready knockdown, with the
        // stun set to KnockdownTime.
        enemy.OnTakeDamage(Hit(1f));
        Assert.True(enemy.IsKnockedDown);
        Assert.Equal(MasterAI.KnockdownTime, enemy.stunTimer);
        // The enemy is still down at 4.5 s and up by 5.5 s. Getting up clears ready and the stun
        // flag.
        Play.Wait(4.5f);
        Assert.True(enemy.IsKnockedDown);
        Play.Wait(1f);
        Assert.False(enemy.IsKnockedDown);
        Assert.False(enemy.IsKnockdownReady);
        Assert.False(TreeOf(enemy).bb.GetBool("stun"));

        // One hit worth a full bar launches the enemy 10 units and it flops on its side.
        Enemy other = Play.Find<FastEnemy>();
        Vector3 at = other.transform.position;
        // A single hit worth 6 fills the bar at once.
        other.OnTakeDamage(Hit(1f, 6f));
        Play.Wait(2.5f);
        // The launch distance is compared to KnockdownDistance, rounded to whole units.
        Assert.Equal(MasterAI.KnockdownDistance, Vector3.Distance(at, other.transform.position), 0);
        Assert.Equal(90f, Build.Find(other.gameObject, "Model").transform.localEulerAngles.z, 0);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void BasicEnemyLungesAgainAndAgain()
    {
        Player player = Play.ToLevel();
        Play.Wait(4f);
        // The start's basic lunges by itself: after 4 s the player has at most 8 health and at
        // least 2 damage is counted to the Basic kind.
        Assert.True(player.health <= 8f);
        Assert.True(DamageBy("Basic") >= 2f);
        // A lunge that kills the player counts as a death by this kind.
        player.health = 1f;
        // The loop polls for up to 4 s for the lunge that kills.
        for (int i = 0; i < 40 && !player.dead; i++) Play.Wait(0.1f);
        Assert.True(player.dead);
        // The lethal lunge counts one death by the Basic kind.
        Assert.Equal(1, TelemetrySystem.instance.FindDataPointInt("Deaths By Basic Enemy").Data);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ArcherShootsThroughOtherEnemiesAtThePlayerAndHops()
    {
        ArcherEnemy archer = Alone<ArcherEnemy>(out Player player);
        Vector3 spot = archer.transform.position;
        // A basic enemy is placed halfway along the archer's line of fire.
        Enemy between = Spawn(Enemies.Basic, Vector3.Lerp(spot, player.transform.position, 0.5f), "Between");
        Play.Wait(0.05f);
        // With its Enemy component disabled, the blocker stays in the line without acting.
        between.enabled = false;
        Play.Wait(3.2f);
        Assert.True(DamageBy("Archer") > 0f);
        // The shots pass through: the blocker keeps its full 10 health while the player is hurt.
        Assert.Equal(10f, between.health);
        Play.Wait(0.5f);
        // After shooting, the archer has hopped off its spot.
        Assert.NotEqual(spot, archer.transform.position);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void SwordEnemySwingsAndSpinDashes()
    {
        FastEnemy fast = Alone<FastEnemy>(out Player player);
        // The test waits up to 20 s for spinnin to start and up to 20 s more for it to end.
        for (int i = 0; i < 200 && !fast.spinnin; i++) Play.Wait(0.1f);
        Vector3 spinStart = fast.transform.position;
        for (int i = 0; i < 200 && fast.spinnin; i++) Play.Wait(0.1f);
        // The spin dash covers more than 10 units and hurts the player.
        Assert.True(Vector3.Distance(spinStart, fast.transform.position) > 10f);
        Assert.True(DamageBy("Fast") > 0f);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void HammerEnemySpinsAndJumpSlams()
    {
        HeavyEnemy heavy = Alone<HeavyEnemy>(out Player player);
        // Rising past y 2 marks the jump; heavy.end is read then as the aimed landing point.
        for (int i = 0; i < 200 && heavy.transform.position.y < 2f; i++) Play.Wait(0.1f);
        Vector3 aimed = heavy.end;
        Play.Wait(1f);
        // One second later the enemy has landed within 1 unit of that point and hurt the player.
        Assert.True(Vector3.Distance(aimed, heavy.transform.position) < 1f);
        Assert.True(DamageBy("Heavy") > 0f);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void LightHitsClankOffTheSpinningSwordAndTheHammerOnlyHeavyOnesStagger()
    {
        Play.ToLevel();
        FastEnemy fast = Play.Find<FastEnemy>();
        // spinnin is set by hand so the test does not have to wait for a real spin.
        fast.spinnin = true;
        fast.OnTakeDamage(Hit(1f));
        // While spinning, a light hit leaves no stun, and a heavy one then stuns.
        Assert.Equal(0f, fast.stunTimer);
        fast.OnTakeDamage(Hit(1f, heavy: true));
        Assert.True(fast.stunTimer > 0f);

        HeavyEnemy heavy = Play.Find<HeavyEnemy>();
        heavy.OnTakeDamage(Hit(1f));
        Assert.Equal(0f, heavy.stunTimer);
        // A light hit on the hammer enemy takes its damage (20 to 19) but does not stun it.
        Assert.Equal(19f, heavy.health);
        heavy.OnTakeDamage(Hit(1f, heavy: true));
        Assert.True(heavy.stunTimer > 0f);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void TheHammerEnemysClankTintsItsBody()
    {
        Play.ToLevel();
        HeavyEnemy heavy = Play.Find<HeavyEnemy>();
        heavy.OnTakeDamage(Hit(1f));
        Material body = Build.Find(heavy.gameObject, "Body").GetComponent<MeshRenderer>().material;
        // The tint is compared as a Vector4, the form GetVector returns.
        Assert.Equal((Vector4)MasterAI.EnemyClankColor, body.GetVector("_Tint"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void BossShowsItsBarBecomesOverSharkAndItsDeathStartsTheFinale()
    {
        BossEnemy boss = EnterArena();
        Play.Wait(2.5f);
        EnemyHealthBar screenBar = Play.Find<BossHealthHUD>().GetComponentInChildren<EnemyHealthBar>();
        // The boss uses the HUD's on-screen bar instead of a bar of its own.
        Assert.Same(screenBar, boss.bar);
        boss.OnTakeDamage(Hit(10f));
        // 10 damage from 30 leaves a fill of 20/30, compared to three decimal places.
        Assert.Equal(20f / 30f, Build.Find(screenBar.gameObject, "Boss Fill").GetComponent<UnityEngine.UI.Image>().fillAmount, 3);
        // A lethal hit does not kill yet: the boss grows to scale 2 and OVERSHARK text shows.
        boss.OnTakeDamage(Hit(100f));
        Play.Wait(2.5f);
        Assert.Equal(2f, boss.transform.localScale.x, 3);
        Assert.Contains(Object.FindObjectsOfType<TMPro.TMP_Text>(), t => t.text == "OVERSHARK");
        // The next lethal hit kills and starts the finale, stopping the level theme.
        boss.OnTakeDamage(Hit(100f));
        Assert.True(boss.IsDead);
        Assert.True(FinalSceneShow.IsFinale);
        var sources = (AudioSource[])Build.Get(AudioManager.Instance, "audioSources");
        Assert.False(sources[AudioManager.Instance.FindSoundKey("Level Theme")].isPlaying);
        Play.Wait(8f);
        // Eight seconds after death the boss is destroyed.
        Assert.True(boss == null);
        // The boss encounter's end hands over to the credits 8 s later.
        Play.Wait(6f);
        Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("CreditsScene").isLoaded);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void OverSharkIsImmuneWhileGrowingThenTheNextLethalHitKills()
    {
        BossEnemy boss = EnterArena();
        Play.Wait(2.5f);
        // 29 damage from 30 leaves 1.
        boss.OnTakeDamage(Hit(29f));
        Assert.Equal(1f, boss.health);
        // A hit of 1 would kill, but it turns the boss into OverShark instead.
        boss.OnTakeDamage(Hit(1f));
        Assert.False(boss.IsDead);
        boss.OnTakeDamage(Hit(10f));
        // The 10 damage during the growth is ignored, and health stands at 60.
        Assert.Equal(60f, boss.health);
        Play.Wait(2.5f);
        // After the growth, hits count again: 60 falls to 50, and a hit of 50 kills.
        boss.OnTakeDamage(Hit(10f));
        Assert.Equal(50f, boss.health);
        boss.OnTakeDamage(Hit(50f));
        Assert.True(boss.IsDead);
    }

    [Fact]
    public void OverSharkStandsWithinReachWhenTheLethalHitLandsMidJump()
    {
        BossEnemy boss = EnterArena();
        Player player = Play.Find<Player>();
        Play.Wait(2.5f);
        // The loop waits up to 6000 frames for the boss to rise above y 3 mid-jump, refilling the
        // player's health each frame so the player does not die first.
        for (int i = 0; i < 6000 && boss.transform.position.y < 3f; i++)
        {
            Play.Wait(1f / 60f);
            player.health = player.healthMax;
        }
        boss.OnTakeDamage(Hit(100f));
        Play.Wait(2f);
        // The lethal hit mid-jump leaves the grown boss standing at y 2.
        Assert.Equal(2f, boss.transform.position.y, 3);
        // Grown, it attacks afresh: no frame carries it on along the interrupted jump.
        for (int i = 0; i < 60; i++)
        {
            float y = boss.transform.position.y;
            Play.Wait(1f / 60f);
            // In each frame the boss moves less than 1 unit vertically.
            Assert.True(Mathf.Abs(boss.transform.position.y - y) < 1f);
        }
        Assert.Empty(EngineHost.Errors);
    }

    // A boss out of the player's sight, so only the test's calls make it attack.
    static BossEnemy IdleBoss(out Player player)
    {
        player = Play.ToLevel();
        // At z -40 the boss is out of the player's sight.
        BossEnemy boss = (BossEnemy)Spawn(Enemies.Boss, new Vector3(0f, 0f, -40f), "Idle Boss");
        Play.Wait(0.5f);
        return boss;
    }

    [Fact]
    public void TheBossLungeWarnsWithItsLungeSignAndLeavesTheSpinSignHidden()
    {
        BossEnemy boss = IdleBoss(out _);
        GameObject lunge = Build.Find(boss.gameObject, "Lunge Notifier"), spin = Build.Find(boss.gameObject, "Spin Notifier");
        // Attack3 is the lunge; 0.6 s in, its sign shows.
        boss.Attack3();
        Play.Wait(0.6f);
        Assert.True(lunge.activeSelf && lunge.GetComponent<SpriteRenderer>().enabled);
        Assert.False(spin.activeSelf);
        Play.Wait(1.5f);
        Assert.False(spin.activeSelf);
        // By 2.1 s the spin sign has stayed hidden throughout, and the lunge sign has hidden
        // again.
        Assert.False(lunge.GetComponent<SpriteRenderer>().enabled);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AHeavyHitMidJumpLandsTheBossWhereItAimedWithoutASecondFlight()
    {
        BossEnemy boss = IdleBoss(out Player player);
        player.transform.position = new Vector3(0f, 0f, -30f);
        // Aiming while the player is at z -30 fixes boss.end.
        boss.Aim();
        // The player then moves far away, so any later re-aim would move the landing point.
        player.transform.position = new Vector3(60f, 0f, 60f);
        Vector3 end = boss.end;
        bool flying = boss.Attack2();
        // The boss flies for 36 frames, polling Attack2 as the tree would.
        for (int i = 0; i < 36; i++) { Play.Wait(1f / 60f); flying = boss.Attack2(); }
        // A heavy hit with no knockback stuns the boss mid-jump.
        boss.OnTakeDamage(Hit(1f, heavy: true) with { knockbackSpeed = 0f });
        // The tree polls the jump each frame until it reports done; past the stun the boss stays where it landed.
        for (int i = 0; i < 120 && flying; i++)
        {
            Play.Wait(1f / 60f);
            flying = boss.Attack2();
            if (boss.stunTimer <= 0f) Assert.True(Vector3.Distance(end, boss.transform.position) < 1f);
        }
        // Within 120 frames Attack2 reports the jump done.
        Assert.False(flying);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AnEnemySpawnedWithAnEntryTreeSwimsToItsPointThenFights()
    {
        BossEnemy boss = EnterArena();
        // The boss appears more than 8 units up, with its collider off and the InEntry flag set.
        Assert.True(boss.transform.position.y > 8f);
        Assert.False(boss.GetComponent<Collider>().enabled);
        Assert.True(TreeOf(boss).bb.GetBool("InEntry"));
        // The loop polls for up to 4 s until the collider turns on at the end of the entry.
        for (int i = 0; i < 200 && !boss.GetComponent<Collider>().enabled; i++) Play.Wait(0.02f);
        // The boss lands exactly on its point at (0, 0, -65), with the flag removed and its Y
        // position and rotation frozen.
        Assert.Equal(new Vector3(0f, 0f, -65f), boss.transform.position);
        Assert.False(TreeOf(boss).bb.Contains("InEntry"));
        Assert.Equal(RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation, boss.GetComponent<Rigidbody>().constraints);
        Play.Wait(3f);
        // Three seconds later it has moved more than 1 unit toward the player.
        Assert.True(Vector3.Distance(boss.transform.position, new Vector3(0f, 0f, -65f)) > 1f);
        Assert.Empty(EngineHost.Errors);
    }
}
