using AI;
using UnityEngine;
using Xunit;

public class BehaviorTreeTests
{
    [Fact]
    public void ProxyListBuildsTheTreeAndItDrivesTheEnemy()
    {
        BehaviorTreeReference reference = Enemies.BasicTree();
        Assert.IsType<SelectorNode>(reference.Tree.GetRoot());

        Player player = Play.ToLevel();
        Enemy enemy = Play.Find<Enemy>();
        player.transform.position = enemy.transform.position + new Vector3(0f, 0f, -8f);
        float start = Vector3.Distance(player.transform.position, enemy.transform.position);
        Play.Wait(2f);
        Assert.True(Vector3.Distance(player.transform.position, enemy.transform.position) < start - 1f);
        Assert.Empty(EngineHost.Errors);
    }
}
