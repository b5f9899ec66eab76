using System.Collections.Generic;
using ActionSystem;
using Xunit;

public class ActionListTests
{
    // Records how the list drives it.
    class Probe : Action
    {
        public readonly List<string> log;
        public Probe(List<string> log, float dur, float delay, ActionGroup group, bool blocking, Easing.EaseType ease = Easing.EaseType.Linear)
            : base(dur, delay, group, blocking, ease) { this.log = log; }
        public float Percent => PercentDone;
        public override void Start() { log.Add("start"); }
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
        list.Update(0.5f);
        Assert.Equal(new[] { "other lane" }, calls);
        list.Update(0.6f);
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
        list.Update(0.1f);
        list.ClearGroup(ActionGroup.KrillMovement);
        Assert.False(list.IsEmptyOfType(ActionGroup.KrillAbility));
        Assert.True(list.IsEmptyOfType(ActionGroup.KrillMovement));
        list.Clear();
        Assert.Equal(new[] { "start", "start", "cancel", "cancel" }, log);
        Assert.True(list.IsEmpty);
    }

    [Fact]
    public void DelayedActionStartsLateAndFinishesAfterItsDuration()
    {
        var list = new ActionList();
        var log = new List<string>();
        var probe = new Probe(log, 1f, 0f, ActionGroup.NoGroup, false) { StartTime = 0.5f };
        list.Add(probe);
        list.Update(0.4f);
        Assert.Empty(log);
        Assert.True(list.ContainsType(typeof(Probe)));
        list.Update(0.2f);
        Assert.Equal(new[] { "start" }, log);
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
        list.Update(1.5f);
        Assert.Equal(new[] { "start" }, log);
        list.Update(0.6f);
        Assert.Equal(new[] { "start", "end" }, log);
    }
}
