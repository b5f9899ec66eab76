/*
 * Plays each krill construct end to end in the booted level. Play.Do sends a command such as
 * "c_cannon", "hold c_shield", "release c_shield" or "mode_swap", Play.Wait moves game time on,
 * and the asserts check spawned components, krill spent, damage the enemy reports, sounds and what
 * is left afterwards. InFront moves the enemy Play.Find returns in front of the player with 100
 * health, Hits collects each damage value from its onDamaged event, and Playing looks through
 * AudioManager's private audioSources. Alone and Swarm pick the level setup, with Swarm also
 * swapping mode. Every test ends by checking that EngineHost.Errors is empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ConstructTests
{
    // The level's enemy, put the given distance in front of the player, tough enough to take every hit.
    static Enemy InFront(Player player, float distance)
    {
        Enemy enemy = Play.Find<Enemy>();
        enemy.transform.position = player.transform.position + player.transform.forward * distance;
        enemy.health = 100f;
        return enemy;
    }

    static Player Alone()
    {
        return Play.ToLevelAlone();
    }

    static Player Swarm()
    {
        Player player = Play.ToLevel();
        Play.Do("mode_swap");
        return player;
    }

    /// <summary>
    /// Subscribes a fresh list; earlier subscriptions on the same enemy stay attached, so calling
    /// this again leaves several lists growing.
    /// </summary>
    static List<float> Hits(Enemy enemy)
    {
        var hits = new List<float>();
        enemy.onDamaged += d => hits.Add(d.damage);
        return hits;
    }

    static bool Playing(string clip)
    {
        // A clip counts only while its source is playing, so a sound that has finished or been
        // stopped fails the check.
        return ((AudioSource[])Build.Get(AudioManager.Instance, "audioSources")).Any(s => s.clip.name == clip && s.isPlaying);
    }

    [Fact]
    public void CannonAssemblesFiresAndItsBlastHurtsEnemiesInItsRadius()
    {
        Player player = Swarm();
        Enemy enemy = InFront(player, 3f);
        List<float> hits = Hits(enemy);
        Play.Do("c_cannon");
        Assert.NotNull(Play.Find<KrillCannon>());
        Assert.Equal(40f, player.krill);
        // The cannon is built at once and leaves 40 krill. Its shot is not out by 5.5 s but is by
        // 6.5 s; by 8.5 s the blast has dealt 5 and left its impact effect, and by 9 s the cannon
        // is gone.
        Play.Wait(5.5f);
        Assert.Null(Play.Find<CannonShot>());
        Play.Wait(1f);
        Assert.NotNull(Play.Find<CannonShot>());
        Play.Wait(2f);
        Assert.Contains(5f, hits);
        Assert.NotNull(GameObject.Find("ImpactVFX(Clone)"));
        Play.Wait(0.5f);
        Assert.Null(Play.Find<KrillCannon>());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void HammerSlamsItsBoxAndGoesLeavingThePlayer()
    {
        Player player = Swarm();
        Enemy enemy = InFront(player, 2f);
        List<float> hits = Hits(enemy);
        Vector3 at = player.transform.position;
        Play.Do("c_hammer");
        KrillHammer hammer = Play.Find<KrillHammer>();
        // The hammer hangs two levels below the player, so it moves with the player.
        Assert.Equal(player.transform, hammer.transform.parent.parent);
        Play.Wait(1f);
        // A single swing: exactly one hit of 4 within the first second.
        Assert.Equal(new List<float> { 4f }, hits);
        Play.Wait(1.5f);
        // By 2.5 s both the component and the spawned hammer object are gone.
        Assert.Null(Play.Find<KrillHammer>());
        Assert.Null(GameObject.Find("Krill Hammer(Clone)"));
        // The player object must survive the hammer's removal and stay within 0.5 of where it
        // stood.
        Assert.True(player);
        Assert.True(Vector3.Distance(at, player.transform.position) < 0.5f);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ShieldFillsWithKrillDrainsSoaksHitsAndSwingsOnRelease()
    {
        Player player = Alone();
        Play.Do("mode_swap");
        Play.Do("hold c_shield");
        KrillShield shield = Play.Find<KrillShield>();
        Assert.True(shield.transform.childCount > 0);
        Assert.True(player.constructShielding);
        Play.Wait(1f);
        // Krill drains while the shield is held, down to about 35 after 1 s.
        Assert.InRange(player.krill, 34f, 36f);
        // The 4-damage hit goes to the shield: health stays full, and the shield's soaked total
        // becomes 4.
        player.OnTakeDamage(new DamageData(4f));
        Assert.Equal(player.healthMax, player.health);
        Assert.Equal(4f, player.constructShieldDamage);
        Play.Do("release c_shield");
        Assert.False(player.constructShielding);
        Assert.NotNull(Play.Find<DamageSword>());
        Play.Wait(0.1f);
        Assert.Null(Play.Find<KrillShield>());
        // Once the shield is gone, every boid must be back under the Kroid Swarm parent.
        Assert.All(Object.FindObjectsOfType<AI.Flocking.Boid>(), b => Assert.Equal("Kroid Swarm", b.transform.parent.name));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ShieldSwingGrowsWithTheSoakedDamage()
    {
        Player player = Swarm();
        var swings = new List<float>();
        foreach (float soaked in new[] { 4f, 8f, 12f })
        {
            // Each round starts at 80 krill, so spending in earlier rounds does not carry over.
            player.krill = 80f;
            Enemy enemy = InFront(player, 2f);
            List<float> hits = Hits(enemy);
            Play.Do("hold c_shield");
            player.OnTakeDamage(new DamageData(soaked));
            Play.Do("release c_shield");
            Play.Wait(1.2f);
            // Lists from earlier rounds may still be subscribed, but only this round's own list is
            // read, and only its first hit.
            swings.Add(hits[0]);
        }
        // Soaking 4, 8 and 12 gives swings of 3, 10 and 24, so the swing grows faster than the
        // damage soaked.
        Assert.Equal(new List<float> { 3f, 10f, 24f }, swings);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ShieldRunsOutWithTheKrill()
    {
        Player player = Swarm();
        // 45 krill does not last the 1.5 s hold, so the shield drops on its own and the later
        // release swings nothing.
        player.krill = 45f;
        Play.Do("hold c_shield");
        Play.Wait(1.5f);
        Assert.False(player.constructShielding);
        Assert.Null(Play.Find<KrillShield>());
        Play.Do("release c_shield");
        Assert.Null(Play.Find<DamageSword>());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ScissorsSnapOnTheEnemyAndTheCurseStrikesAfterItsDelay()
    {
        Player player = Play.ToLevel();
        Enemy enemy = InFront(player, 2f);
        List<float> hits = Hits(enemy);
        Play.Do("c_scissors");
        // Unlike the hammer, the scissors hang directly under the player.
        Assert.Equal(player.transform, Play.Find<KrillScissors>().transform.parent);
        Play.Wait(0.5f);
        // The snap deals 2 within 0.5 s; the curse's 3 comes only after its wait, by 2.5 s in all,
        // and by 3.5 s both objects are gone.
        Assert.Contains(2f, hits);
        KrillScissorsCurse curse = Play.Find<KrillScissorsCurse>();
        Assert.Equal(KrillScissorsCurse.State.Waiting, curse.MyState);
        Assert.DoesNotContain(3f, hits);
        Play.Wait(2f);
        Assert.Contains(3f, hits);
        Play.Wait(1f);
        Assert.Null(Play.Find<KrillScissorsCurse>());
        Assert.Null(Play.Find<KrillScissors>());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void CurseStrikesAtOnceOnALaterKrillAttack()
    {
        Player player = Play.ToLevel();
        InFront(player, 1.5f);
        Play.Do("c_scissors");
        KrillScissorsCurse curse = null;
        // Looks for the curse up to 20 times, waiting 0.05 s after each look, including the look
        // that finds it.
        for (int i = 0; i < 20 && !curse; i++, Play.Wait(0.05f)) curse = Play.Find<KrillScissorsCurse>();
        float cursed = Time.time;
        Play.Wait(0.6f);
        Play.Do("c_twister");
        // Allows up to 2 s, in 0.05 s waits, for the curse to switch to Attacking after the
        // twister's hits.
        for (int i = 0; i < 40 && curse.MyState != KrillScissorsCurse.State.Attacking; i++) Play.Wait(0.05f);
        // Its own delay is 1.5 s (of game time, which the hits' hit stops slow).
        Assert.InRange(Time.time - cursed, 0.6f, 1.3f);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void HookshotAimsThenPullsThePlayerToTheTargetAndHitsIt()
    {
        Player player = Play.ToLevel();
        Enemy enemy = InFront(player, 8f);
        List<float> hits = Hits(enemy);
        Play.Do("hold c_hookshot");
        Play.Wait(1f);
        Assert.True(player.aiming);
        // While aiming, the indicator sits 2 units above the enemy's position.
        Assert.Equal(enemy.transform.position + Vector3.up * 2f, player.aimIndicatorRef.transform.position);
        Play.Do("release c_hookshot");
        Assert.Null(GameObject.Find("Aim Indicator(Clone)"));
        // Release removes the indicator and takes the cost, leaving 40 krill.
        Assert.Equal(40f, player.krill);
        Play.Wait(1.5f);
        // 1.5 s later the player has been pulled to within 1 to 3 units of the enemy and has hit
        // it once for 2.
        Assert.InRange(Vector3.Distance(player.transform.position, enemy.transform.position), 1f, 3f);
        Assert.Equal(new List<float> { 2f }, hits);
        Play.Wait(0.5f);
        Assert.Null(Play.Find<KrillHookshot>());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void HookshotFailsWithItsSoundWithoutATargetOrKrill()
    {
        Player player = Alone();
        Play.Do("c_hookshot");
        Assert.True(Playing("Krill_NotEnoughMeter"));
        // With no target in reach, the press is refused with the Krill_NotEnoughMeter sound and
        // the 80 krill are left untouched.
        Assert.Equal(80f, player.krill);
        Play.Wait(1f);
        AudioManager.Instance.StopSound(2);
        player.krill = 10f;
        // An enemy 4 units ahead supplies a target, so this time only the 10 krill falls short.
        Object.Instantiate(Enemies.Basic, new Vector3(0f, 0f, 4f), Quaternion.identity);
        Play.Wait(0.1f);
        Play.Do("c_hookshot");
        Assert.True(Playing("Krill_NotEnoughMeter"));
        Assert.Null(Play.Find<KrillHookshot>());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void TwisterFollowsThePlayerAndPulsesItsHitCountThenGoes()
    {
        Player player = Play.ToLevel();
        Enemy enemy = InFront(player, 1.5f);
        // Freezing the rigidbody keeps the enemy in place for every pulse.
        enemy.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        List<float> hits = Hits(enemy);
        Play.Do("c_twister");
        KrillTwister twister = Play.Find<KrillTwister>();
        // The player moves 0.5 to the right after the twister appears; half a second later the
        // twister sits exactly at the player's new spot.
        player.transform.position += Vector3.right * 0.5f;
        Play.Wait(0.5f);
        Assert.Equal(player.transform.position, twister.transform.position);
        Assert.True(Playing("Krill Twister Spin"));
        Play.Wait(3.5f);
        // Three pulses of 1 over 4 s, after which the twister and its spin sound are gone.
        Assert.Equal(new List<float> { 1f, 1f, 1f }, hits);
        Assert.Null(Play.Find<KrillTwister>());
        Assert.False(Playing("Krill Twister Spin"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void WithoutEnoughKrillAConstructIsRefusedWithAShakeAndTheErrorSound()
    {
        Player player = Swarm();
        // 30 krill is too little for the cannon, which would otherwise leave 40.
        player.krill = 30f;
        Transform gauge = GameObject.Find("Krill Gauge Background").transform;
        Vector3 rest = gauge.localPosition;
        Play.Do("c_cannon");
        Assert.Null(Play.Find<KrillCannon>());
        Assert.Equal(30f, player.krill);
        // The refusal plays "Error" as a one-shot on the player's ActionAudio source and shakes
        // the gauge background off its rest position.
        Assert.Equal("Error", player.transform.Find("ActionAudio").GetComponent<AudioSource>().lastOneShot.name);
        Assert.NotEqual(rest, gauge.localPosition);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void EndLagDropsPressesThatComeTooSoon()
    {
        Player player = Alone();
        // Alone starts with 80 krill: the scissors take 40, the twister pressed right after is
        // dropped with 40 still left, and after 0.5 s the same press goes through and takes the
        // last 40.
        Play.Do("c_scissors");
        Play.Do("c_twister");
        Assert.Null(Play.Find<KrillTwister>());
        Assert.Equal(40f, player.krill);
        Play.Wait(0.5f);
        Play.Do("c_twister");
        Assert.NotNull(Play.Find<KrillTwister>());
        Assert.Equal(0f, player.krill);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ConstructMenuShowsWhileHeldWithWhatTheKrillPaysFor()
    {
        Player player = Alone();
        // The menu's first child holds the items and stays hidden until c_select is held.
        GameObject items = GameObject.Find("Construct Menu").transform.GetChild(0).gameObject;
        Assert.False(items.activeSelf);
        Play.Do("hold c_select");
        Assert.True(items.activeSelf);
        UnityEngine.UI.Image first = items.GetComponentsInChildren<UnityEngine.UI.Image>()[0];
        Assert.Equal("Scissors", first.sprite.name);
        // Below the 40 krill the scissors cost, the first item switches to its Inert sprite after
        // the next update.
        player.krill = 30f;
        Play.Wait(0.1f);
        Assert.Equal("Scissors Inert", first.sprite.name);
        Play.Do("release c_select");
        Assert.False(items.activeSelf);
        // After mode_swap the first item is the cannon, and at 30 krill it is Inert too.
        Play.Do("mode_swap");
        Play.Do("hold c_select");
        Assert.Equal("Cannon Inert", first.sprite.name);
        Assert.Empty(EngineHost.Errors);
    }
}
