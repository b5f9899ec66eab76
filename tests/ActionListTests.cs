/*
 * Drives ActionList directly: each test adds actions, calls Update with chosen delta times, and
 * checks either the order of calls in a string log or the state of objects. Probe records Start,
 * End and Cancel, and finishes only when the base Action's timing sets IsDone, so its log shows
 * how the list schedules it. The first six tests use no engine world. The later ones boot it
 * through Play so that actions on GameObjects, rigidbodies and the player's own list can run, and
 * Play.Wait lets destroyed objects go.
 */
using System.Collections.Generic;
using ActionSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ActionListTests
{
    // Records how the list drives it.
    class Probe : Action
    {
        public readonly List<string> log;
        public Probe(List<string> log, float dur, float delay, ActionGroup group, bool blocking, Easing.EaseType ease = Easing.EaseType.Linear)
            : base(dur, delay, group, blocking, ease) { this.log = log; }
        /// <summary>
        /// Exposes PercentDone so the easing test can read it.
        /// </summary>
        public float Percent => PercentDone;
        public override void Start() { log.Add("start"); }
        /// <summary>
        /// Reports done only once the base class's IsDone is set, so the list's own timing alone
        /// decides when End comes.
        /// </summary>
        public override bool Execute(float dt) { return IsDone; }
        public override void End() { log.Add("end"); }
        public override void Cancel() { log.Add("cancel"); }
    }

    [Fact]
    public void BlockingActionHoldsItsGroupAndLetsAnotherGroupRun()
    {
        var list = new ActionList();
        var calls = new List<string>();
        list.Add(new Delay(1f, ActionGroup.KrillMovement, true));
        list.Add(new Call(() => calls.Add("same lane"), group: ActionGroup.KrillMovement));
        list.Add(new Call(() => calls.Add("other lane"), group: ActionGroup.KrillAbility));
        // 0.5 s into the 1 s blocking Delay: the KrillMovement call queued behind it is held,
        // while the KrillAbility call runs.
        list.Update(0.5f);
        Assert.Equal(new[] { "other lane" }, calls);
        list.Update(0.6f);
        // The Delay has seen 1.1 s by now; this extra update lets the held call run, whether the
        // list frees it in the same update or the next.
        list.Update(0.1f);
        Assert.Equal(new[] { "other lane", "same lane" }, calls);
        Assert.True(list.IsEmpty);
    }

    [Fact]
    public void BlockingAllGroupActionHoldsEveryLaneAfterIt()
    {
        var list = new ActionList();
        var calls = new List<string>();
        list.Add(new Call(() => calls.Add("before"), group: ActionGroup.KrillAbility));
        list.Add(new Delay(1f, ActionGroup.AllGroup, true));
        list.Add(new Call(() => calls.Add("after"), group: ActionGroup.KrillAbility));
        // The call added ahead of the AllGroup blocker runs at once; the one added after it waits,
        // even though it is in another group.
        list.Update(0.5f);
        Assert.Equal(new[] { "before" }, calls);
        list.Update(0.6f);
        list.Update(0.1f);
        Assert.Equal(new[] { "before", "after" }, calls);
    }

    [Fact]
    public void ClearAndClearGroupCancelWithoutEnd()
    {
        var list = new ActionList();
        var log = new List<string>();
        list.Add(new Probe(log, 1f, 0f, ActionGroup.KrillMovement, false));
        list.Add(new Probe(log, 1f, 0f, ActionGroup.KrillAbility, false));
        // Both probes start in this update, which gives the two "start" entries.
        list.Update(0.1f);
        list.ClearGroup(ActionGroup.KrillMovement);
        Assert.False(list.IsEmptyOfType(ActionGroup.KrillAbility));
        Assert.True(list.IsEmptyOfType(ActionGroup.KrillMovement));
        // Neither probe has finished, so ClearGroup and then Clear each log "cancel", and "end"
        // never appears.
        list.Clear();
        Assert.Equal(new[] { "start", "start", "cancel", "cancel" }, log);
        Assert.True(list.IsEmpty);
    }

    [Fact]
    public void DelayedActionStartsLateAndFinishesAfterItsDuration()
    {
        var list = new ActionList();
        var log = new List<string>();
        // StartTime 0.5 puts off Start: after 0.4 s nothing has run, yet the list still holds the
        // probe.
        var probe = new Probe(log, 1f, 0f, ActionGroup.NoGroup, false) { StartTime = 0.5f };
        list.Add(probe);
        list.Update(0.4f);
        Assert.Empty(log);
        Assert.True(list.ContainsType(typeof(Probe)));
        list.Update(0.2f);
        Assert.Equal(new[] { "start" }, log);
        // End comes at 0.5 + 1 = 1.5 s of list time: 0.6 + 0.85 = 1.45 s falls short, and one more
        // 0.1 s gives 1.55 s.
        list.Update(0.85f);
        Assert.Equal(new[] { "start" }, log);
        list.Update(0.1f);
        Assert.Equal(new[] { "start", "end" }, log);
    }

    [Fact]
    public void PercentDoneFollowsTheEaseAndZeroDurationEndsAtOnce()
    {
        var list = new ActionList();
        var log = new List<string>();
        var probe = new Probe(log, 2f, 0f, ActionGroup.NoGroup, false, Easing.EaseType.Square);
        list.Add(probe);
        list.Add(new Probe(log, 0f, 0f, ActionGroup.KrillAbility, false));
        // Halfway through 2 s, Square eases 0.5 to 0.5² = 0.25; the zero-length probe starts and
        // ends in this same update, hence the order start, start, end.
        list.Update(1f);
        Assert.Equal(0.25f, probe.Percent, 3);
        Assert.Equal(new[] { "start", "start", "end" }, log);
    }

    [Fact]
    public void TimeScalarSlowsTheListButNotUnscaledTime()
    {
        var list = new ActionList { TimeScalar = 0.5f };
        var log = new List<string>();
        list.Add(new Probe(log, 1f, 0f, ActionGroup.NoGroup, false));
        // At TimeScalar 0.5, 1.5 s counts as 0.75 s, short of the 1 s duration; the next 0.6 s
        // adds 0.3 s, reaching 1.05 s, which ends it.
        list.Update(1.5f);
        Assert.Equal(new[] { "start" }, log);
        list.Update(0.6f);
        Assert.Equal(new[] { "start", "end" }, log);
    }

    [Fact]
    public void CancelledSlowAndHitStopGiveBackTheirTime()
    {
        Player player = Play.ToLevel();
        var list = new ActionList();
        list.Add(new Slow(0.5f, 2f));
        list.Update(0.1f);
        // Clear cancels the Slow 0.1 s after it starts; the assert checks that cancelling puts
        // Time.timeScale back to 1.
        list.Clear();
        Assert.Equal(1f, Time.timeScale);
        list.Add(new HitStop(player.gameObject, 0.5f, 2f));
        list.Update(0.1f);
        // HitStop changes the target's own ActionList, here the player's, not the list that runs
        // it.
        Assert.Equal(0.5f, player.actionList.TimeScalar);
        list.Clear();
        Assert.Equal(1f, player.actionList.TimeScalar);
    }

    [Fact]
    public void ActionsWhoseTargetIsMissingOrDestroyedEndWithoutThrowing()
    {
        Play.Boot();
        var bare = new GameObject("Bare");
        Image lamp = new GameObject("Lamp").AddComponent<Image>();
        GameObject body = Build.Obj("Body", null, typeof(Rigidbody));
        var list = new ActionList();
        // ShowFor and Knockback get an object with no other components; EnableFor and MoveForward
        // get targets that are destroyed midway.
        list.Add(new ShowFor(bare, 1f));
        list.Add(new EnableFor(lamp, 1f, 0f, ActionGroup.KrillAbility));
        list.Add(new MoveForward(3f, body, 1f, 0f, ActionGroup.AttackAnimation, true));
        list.Add(new Knockback(bare, 4f, Vector3.forward, 5f, 0f, ActionGroup.KrillMovement));
        list.Update(0.5f);
        Object.Destroy(lamp);
        Object.Destroy(body);
        // Play.Wait lets the engine world carry out both destroys before the list's next update.
        Play.Wait(0.1f);
        list.Update(0.6f);
        // By 1.1 s MoveForward has left the list, even though its body was destroyed.
        Assert.False(list.ContainsType(typeof(MoveForward)));
        list.Clear();
        Assert.True(list.IsEmpty);
    }

    [Fact]
    public void TracesKeepTheOffsetTheyStartWith()
    {
        Play.Boot();
        var leader = new GameObject("Leader");
        var follower = new GameObject("Follower");
        leader.transform.position = new Vector3(2f, 0f, 0f);
        leader.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
        var list = new ActionList();
        list.Add(new TracePosition(leader, follower, 1f, 5f));
        list.Add(new TraceRotation(leader, follower, 1f, 5f));
        // The follower starts at the origin, so the offsets taken at the start are (-2, 0, 0) and
        // -30° of yaw.
        list.Update(0.1f);
        leader.transform.position = new Vector3(5f, 0f, 1f);
        leader.transform.rotation = Quaternion.Euler(0f, 60f, 0f);
        // The leader moves to (5, 0, 1) and turns to 60°; keeping the offsets puts the follower at
        // (3, 0, 1) and 30°.
        list.Update(1f);
        Assert.Equal(new Vector3(3f, 0f, 1f), follower.transform.position);
        Assert.Equal(30f, follower.transform.eulerAngles.y, 3);
    }

    [Fact]
    public void FilteredLocalMoveAndRotateNoLerpWorkInTheParentsSpace()
    {
        Play.Boot();
        var parent = new GameObject("Parent");
        parent.transform.position = new Vector3(10f, 0f, 0f);
        parent.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        var child = new GameObject("Child");
        // With worldPositionStays false the child stays at local zero under the parent, which has
        // been moved and turned.
        child.transform.SetParent(parent.transform, false);
        var list = new ActionList();
        list.Add(new LocalMove(new Vector3(0f, 0f, 4f), child, new Vector3(0f, 1f, 1f), 1f));
        list.Add(new RotateNoLerp(new Vector3(0f, 90f, 0f), child, 1f));
        // After half of 1 s the child is halfway from local zero to (0, 0, 4) and 45° into its 90°
        // turn, measured locally even though the parent sits at x = 10 turned 90°.
        list.Update(0.5f);
        Assert.Equal(new Vector3(0f, 0f, 2f), child.transform.localPosition);
        Assert.Equal(45f, child.transform.localEulerAngles.y, 3);
    }
}
