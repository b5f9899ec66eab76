/*
 * Boots the game and walks it from the splash scene to the main menu and, after clicking Play,
 * into Level1, checking the loaded scenes, the player controller's control type and that no engine
 * errors were logged.
 */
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
}
