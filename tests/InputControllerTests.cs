/*
 * Checks how PlayerController routes done callbacks across control modes. Each test calls Fresh,
 * which boots the game and returns the singleton that every later call goes to. Counters or a list
 * then record callback runs, and input arrives only through Tap's press and fixed 1/60 s frames.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static PlayerController;

public class InputControllerTests
{
    static PlayerController Fresh()
    {
        Play.Boot();
        return PlayerController.Instance;
    }

    /// <summary>
    /// Presses, then runs two 1/60 s frames, so a counter read right after Tap shows what that
    /// press set off within those frames.
    /// </summary>
    static void Tap(string action)
    {
        EngineHost.Press(action);
        EngineHost.Step(1 / 60f);
        EngineHost.Step(1 / 60f);
    }

    [Fact]
    public void GameCallbackFiresFromEitherGameMap()
    {
        PlayerController pc = Fresh();
        int taunts = 0;
        pc.AddCallback(ControlType.Game, ActionType.done, "sass", _ => taunts++);
        Tap("sass");
        // No mode has been set since boot, so the Game callback stays silent here; it then counts
        // once in Solo and once in Swarm, giving 2.
        Assert.Equal(0, taunts);
        pc.SetActiveControlMode(ControlType.Solo);
        Tap("sass");
        pc.SetActiveControlMode(ControlType.Swarm);
        Tap("sass");
        Assert.Equal(2, taunts);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void DisabledActionComesBackAfterItsTime()
    {
        PlayerController pc = Fresh();
        pc.SetActiveControlMode(ControlType.Solo);
        int attacks = 0;
        pc.AddCallback(ControlType.Solo, ActionType.done, "attack", _ => attacks++);
        pc.DisableControl(ControlType.Solo, "attack", 0.5f);
        Tap("attack");
        Assert.Equal(0, attacks);
        // Tap used 2/60 s and these 40 frames add 40/60 s, about 0.7 s in all, past the 0.5 s
        // disable.
        for (int i = 0; i < 40; i++) EngineHost.Step(1 / 60f);
        Tap("attack");
        Assert.Equal(1, attacks);
    }

    [Fact]
    public void ATimedDisableRunningOutInAnotherModeLeavesTheActionOff()
    {
        PlayerController pc = Fresh();
        pc.SetActiveControlMode(ControlType.Solo);
        int scissors = 0;
        pc.AddCallback(ControlType.Solo, ActionType.done, "c_scissors", _ => scissors++);
        pc.DisableControl(ControlType.Solo, "c_scissors", 0.2f);
        pc.SetActiveControlMode(ControlType.Swarm);
        // 20 frames are 1/3 s, past the 0.2 s disable, all spent with Swarm active; the Solo
        // callback counts 0 there and 1 once Solo is back.
        for (int i = 0; i < 20; i++) EngineHost.Step(1 / 60f);
        Tap("c_scissors");
        Assert.Equal(0, scissors);
        pc.SetActiveControlMode(ControlType.Solo);
        Tap("c_scissors");
        Assert.Equal(1, scissors);
    }

    [Fact]
    public void RemappingALiveActionTakesTheNextPressThenActsAgain()
    {
        PlayerController pc = Fresh();
        pc.SetActiveControlMode(ControlType.Solo);
        int attacks = 0;
        pc.AddCallback(ControlType.Solo, ActionType.done, "attack", _ => attacks++);
        pc.RemapControl(ControlType.Solo, "attack");
        // The first press after RemapControl reaches no callback; only the second one fires.
        Tap("attack");
        Assert.Equal(0, attacks);
        Tap("attack");
        Assert.Equal(1, attacks);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void SwapGameControlModeSwitchesTheMaps()
    {
        PlayerController pc = Fresh();
        pc.SetActiveControlMode(ControlType.Solo);
        var fired = new List<string>();
        pc.AddCallback(ControlType.Solo, ActionType.done, "c_scissors", _ => fired.Add("solo"));
        pc.AddCallback(ControlType.Swarm, ActionType.done, "c_cannon", _ => fired.Add("swarm"));
        Assert.Equal(ControlType.Swarm, pc.SwapGameControlMode());
        Assert.Equal(ControlType.Swarm, pc.ActiveControl);
        Tap("c_scissors");
        Tap("c_cannon");
        Assert.Equal(ControlType.Solo, pc.SwapGameControlMode());
        Tap("c_scissors");
        Tap("c_cannon");
        // Each Tap counts only while its own map's mode is active, giving one entry per mode in
        // swap order.
        Assert.Equal(new[] { "swarm", "solo" }, fired);
    }
}
