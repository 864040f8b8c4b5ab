/*
 * Boots the program as Player does and checks the hand-off from the boot scene's intro to the main
 * scene, including a main-scene download that fails once. StartProgram resets the loop and
 * disposes any default ECS world left over. It then starts the scenes and runs frames until the
 * AppInitializer is destroyed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

[Collection("Server")]
public class StartTests
{
    public StartTests(ServerFixture server)
    {
    }

    /// <summary>
    /// Starts the program as Player does and runs frames until the boot scene's intro has ended.
    /// </summary>
    public static void StartProgram()
    {
        PlayerLoopRunner.Reset();
        // Disposing here keeps a world from an earlier test from carrying into this start.
        Unity.Entities.World.DefaultGameObjectInjectionWorld?.Dispose();
        Player.Scenes.Start();
        var initializer = Object.FindObjectOfType<AppInitializer>();
        Assert.NotNull(initializer);
        // Unity's == reports a destroyed object as null, so this waits for the initializer to be
        // destroyed.
        Assert.True(PlayerLoopRunner.RunUntil(() => initializer == null), "the intro did not end");
    }

    [Fact]
    public void TheIntroPlaysWhileTheMainSceneLoadsThenTheBootObjectsGo()
    {
        StartProgram();

        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        var context = Object.FindObjectOfType<SceneContext>();
        Assert.True(context.HasInitialized);
        Assert.NotNull(context.Container.Resolve<AssetsSpawner>());
        Assert.NotNull(context.Container.ResolveId<ReportView>("Post"));
        Assert.Null(Player.Commands.Find("IntroCanvas"));
        Assert.Null(Player.Commands.Find("LoadingVideo"));
        Assert.Contains("PopUps", Player.Commands.Show());

        // Quitting only sets QuitRequested, and it leaves no root objects in the active scene.
        Application.Quit();
        Assert.True(PlayerLoopRunner.QuitRequested);
        Assert.Empty(Player.Commands.Roots().Where(r => r.scene == SceneManager.GetActiveScene()));
    }

    [Fact]
    public void AMainSceneLoadThatFailsIsStartedAgain()
    {
        PlayerLoopRunner.Reset();
        Unity.Entities.World.DefaultGameObjectInjectionWorld?.Dispose();
        Player.Scenes.Start();
        // The first download of the main scene fails; the next one finds it.
        PlayerLoopRunner.RegisterAddressableScene(Player.Scenes.MainScene, _ =>
        {
            // Register runs before the throw, so the next load of the main scene no longer goes
            // through this callback.
            Player.Scenes.Register();
            throw new System.Net.WebException("The download failed.");
        });
        var initializer = Object.FindObjectOfType<AppInitializer>();

        Assert.True(PlayerLoopRunner.RunUntil(() => initializer == null), "the intro did not end");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
    }
}
