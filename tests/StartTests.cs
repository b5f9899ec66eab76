using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void SplashLeadsToMainMenuAndPlayLoadsTheLevel()
    {
        Play.Boot();
        Assert.True(SceneManager.GetSceneByName("SplashScene").isLoaded);
        Play.Wait(9f);
        Assert.True(SceneManager.GetSceneByName("MainMenuScene").isLoaded);
        Assert.Equal(PlayerController.ControlType.Menu, PlayerController.Instance.ActiveControl);
        Play.Do("click Play");
        Play.Wait(3.5f);
        Assert.True(SceneManager.GetSceneByName("Level1").isLoaded);
        Assert.False(SceneManager.GetSceneByName("MainMenuScene").isLoaded);
        Assert.Equal(PlayerController.ControlType.Solo, PlayerController.Instance.ActiveControl);
        Assert.NotNull(Play.Find<Player>());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void MoveCommandMovesThePlayer()
    {
        Player player = Play.ToLevel();
        Vector3 start = player.transform.position;
        Play.Do("move 1 0");
        Play.Wait(1f);
        Play.Do("move 0 0");
        Assert.True(player.transform.position.x - start.x > 5f);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AttackBesideTheEnemyLowersItsHealth()
    {
        Player player = Play.ToLevel();
        Enemy enemy = Play.Find<Enemy>();
        float before = enemy.health;
        Play.Do("attack");
        Play.Wait(0.5f);
        Assert.True(enemy.health < before);
        Assert.Empty(EngineHost.Errors);
    }
}
