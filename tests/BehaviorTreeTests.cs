/*
 * Builds behaviour trees from proxy data through the Enemies helpers, or by hand, and ticks their
 * nodes directly in 0.1 s steps, with Ticks counting the steps. One test instead runs a whole
 * level through Play and watches the enemy. Blackboard values set between ticks steer the stun
 * decorator, and each tree's agent is a bare GameObject carrying AIAgent. The checks cover
 * composites restarting the child they leave, the orbit leaf picking a new point on each run, and
 * S_ResetOnPlayerProximity working before any player exists.
 */
using AI;
using UnityEngine;
using Xunit;
using static AI.TreeNode;

public class BehaviorTreeTests
{
    [Fact]
    public void ProxyListBuildsTheTreeAndItDrivesTheEnemy()
    {
        BehaviorTreeReference reference = Enemies.BasicTree();
        Assert.IsType<SelectorNode>(reference.Tree.GetRoot());

        Player player = Play.ToLevel();
        Enemy enemy = Play.Find<Enemy>();
        // Eight units from the enemy along z; two seconds later the gap must be more than a unit
        // shorter.
        player.transform.position = enemy.transform.position + new Vector3(0f, 0f, -8f);
        float start = Vector3.Distance(player.transform.position, enemy.transform.position);
        Play.Wait(2f);
        Assert.True(Vector3.Distance(player.transform.position, enemy.transform.position) < start - 1f);
        Assert.Empty(EngineHost.Errors);
    }

    // Ticks of 0.1 s until the node stops working.
    static int Ticks(TreeNode node)
    {
        // Starts at 1 to count the last update, the one that leaves Working: a 0.25 s wait is
        // Working at 0.1 and 0.2 s and done at 0.3 s, so the count is 3.
        int ticks = 1;
        while (node.Update(0.1f) == NodeState.Working) ticks++;
        return ticks;
    }

    [Fact]
    public void CompositesEndTheChildTheyLeaveSoItStartsAfreshNextTime()
    {
        // A selector's completed wait waits its full time again on the next run.
        TreeNode selector = new BehaviorTree(Enemies.Tree("Select",
            Enemies.Node(BTNodeClasses.C_Selector, 1), Enemies.Leaf(BTNodeClasses.L_Wait, ("Timer", 0.25f))).Tree).GetRoot();
        selector.Start();
        Assert.Equal(3, Ticks(selector));
        // Getting the same 3 ticks again shows that the wait restarted rather than finishing at
        // once.
        Assert.Equal(3, Ticks(selector));

        // A sequence's failed repeater (one of its two runs done) counts from zero on the next run.
        BehaviorTree tree = new BehaviorTree(Enemies.Tree("Sequence",
            Enemies.Node(BTNodeClasses.C_Sequence, 1),
            new BT_ProxyData { nodeClass = BTNodeClasses.D_Repeater, childrenRef = { 2 }, intParam = new() { 2 } },
            Enemies.Node(BTNodeClasses.D_Stunned, 3),
            Enemies.Leaf(BTNodeClasses.L_Wait, ("Timer", 0.25f))).Tree);
        TreeNode sequence = tree.GetRoot();
        tree.bb.UpdateValue("stun", true);
        sequence.Start();
        // Three ticks finish the wait's first run, the first of the repeater's two.
        for (int i = 0; i < 3; i++) sequence.Update(0.1f);
        // With the flag off, the stun check fails on the next tick, which fails the repeater and
        // with it the sequence.
        tree.bb.UpdateValue("stun", false);
        Assert.Equal(NodeState.Failed, sequence.Update(0.1f));
        tree.bb.UpdateValue("stun", true);
        // With the flag back on, the repeater must do both runs afresh, which takes 7 ticks here.
        Assert.Equal(7, Ticks(sequence));
    }

    [Fact]
    public void TheOrbitPicksAFreshPointEachRunEvenWhenWalledIn()
    {
        Player player = Play.ToLevelAlone();
        BehaviorTree tree = new BehaviorTree(Enemies.Tree("Orbit",
            Enemies.Leaf(BTNodeClasses.L_OrbitTargetFor, ("Duration", 2f), ("Min Radius", 5f), ("Max Radius", 8f))).Tree);
        tree.SetAgent(new GameObject("Agent").AddComponent<AIAgent>());
        TreeNode orbit = tree.GetRoot();
        orbit.Start();
        orbit.End();
        // The player has moved on: the next run circles it where it stands now.
        Vector3 at = player.transform.position = new Vector3(0f, 0f, -30f);
        orbit.Start();
        Assert.InRange(Vector3.Distance(tree.bb.GetValue("MyTargetPosition").vecVal, at), 5f, 8f);
        orbit.End();

        // Walls 3 units off on all four sides close every direction; a point is still picked.
        foreach (Vector3 side in new[] { Vector3.forward, Vector3.back, Vector3.left, Vector3.right })
        {
            BoxCollider wall = new GameObject("Wall").AddComponent<BoxCollider>();
            // Each wall is 0.2 thick along its own side's axis and 10 wide across it; the forward
            // wall, for example, is 10 × 2 × 0.2 and centred at z = -27.
            wall.size = new Vector3(side.x == 0f ? 10f : 0.2f, 2f, side.z == 0f ? 10f : 0.2f);
            wall.transform.position = at + side * 3f;
        }
        orbit.Start();
        // Every point 5 to 8 units away lies beyond the walls 3 units out, yet the pick must stay
        // in that range.
        Assert.InRange(Vector3.Distance(tree.bb.GetValue("MyTargetPosition").vecVal, at), 5f, 8f);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ResetOnPlayerProximityRunsItsChildBeforeAnyPlayerExists()
    {
        Play.Boot(); // the splash screen: no player yet
        BehaviorTree tree = new BehaviorTree();
        S_ResetOnPlayerProximity reset = new S_ResetOnPlayerProximity(null, tree, 5f, 0f);
        reset.AddNode(new WaitNode(reset, tree, 0.25f));
        tree.SetRoot(reset);
        tree.SetAgent(new GameObject("Agent").AddComponent<AIAgent>());
        reset.Start();
        // The 0.25 s child wait takes its usual 3 ticks, so the missing player does not hold it
        // up.
        Assert.Equal(3, Ticks(reset));
    }
}
