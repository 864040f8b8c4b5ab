/*
 * Drives the whole app against the shared server fixture through a signed-in session's start, the
 * guest time limit, login prompts, pop-ups, profile saving and logging out. Each test starts the
 * app signed in through App.SignedIn or as a guest, then advances frames with
 * PlayerLoopRunner.RunFor or App.RunUntil. Between steps it checks shown objects, RuntimeData and
 * the server's log.
 */
using System.IO;
using System.Linq;
using Data;
using UI;
using Unity.Entities;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The "Server" collection makes xUnit pass every test the one shared ServerFixture and keeps these
/// tests from running in parallel with the other classes in that collection.
/// </summary>
[Collection("Server")]
public class SessionTests
{
    private readonly ServerFixture _server;

    public SessionTests(ServerFixture server)
    {
        _server = server;
        // xUnit builds a new instance for each test, so the loop runner is reset before every
        // test.
        PlayerLoopRunner.Reset();
    }

    [Fact]
    public void WithATokenTheSessionLoadsMyProfileSendsTheLocationAndPings()
    {
        App.Start(App.SignedIn(_server, "carol@example.com"));

        // The wait covers both the name and the location because the next assertion reads the city
        // and would fail while Location is still null.
        App.RunUntil(() => RuntimeData.MyProfileData.name == "carol" && RuntimeData.MyProfileData.Location != null);
        Assert.Equal("Berlin", RuntimeData.MyProfileData.Location.city);
        Assert.False(App.Shown("PopUps/_simpleLoader"));
        var id = RuntimeData.MyProfileData.id;
        // The server logs each request under the profile's id, so the counts check this user's
        // pings and that exactly one enter was sent.
        App.RunUntil(() => _server.Logged($"user {id}: ping").Count == 1);
        Assert.Single(_server.Logged($"user {id}: enter"));

        // Running 180 seconds of frames raises the ping count from one to two, so pings repeat
        // rather than firing once.
        PlayerLoopRunner.RunFor(180);
        App.RunUntil(() => _server.Logged($"user {id}: ping").Count == 2);
    }

    [Fact]
    public void AGuestIsAskedToLogInOnceTheGuestTimeIsOver()
    {
        // On a first run in the process the login view does not open at the start, so no pop-up
        // shows until the guest time is passed.
        App.Start(firstRunInProcess: true);
        Assert.False(App.Shown("PopUps/PopUp"));

        App.PassTheGuestTime();

        Assert.Equal("Now you need to be logged in to continue.", App.Text(App.PopUp + "_description"));
        // With no cancel button, OK is the only way on, and it opens the login view.
        Assert.False(App.Shown(App.PopUp + "_cancelButton"));
        App.Click(App.PopUp + "_okButton");
        App.RunUntil(() => App.Shown(App.Auth + "_loginer"));
    }

    [Fact]
    public void AnActionThatNeedsATokenOffersTheLoginViewToAGuest()
    {
        App.Start();
        // Not the first run in the process: the login view opens at the start; skip it.
        App.RunUntil(() => App.Shown(App.Auth + "_loginer"));
        App.Click(App.Auth + "_loginer/_skipAuthenticationButton1");

        App.Click(App.Menu + "_adMakerButton");
        PlayerLoopRunner.RunFor(1);
        Assert.Equal("You must be logged in to post an ad", App.Text(App.PopUp + "_description"));
        // Cancel closes the pop-up without creating the Authenticator; only the second try,
        // accepted with OK, opens the login view.
        App.Click(App.PopUp + "_cancelButton");
        PlayerLoopRunner.RunFor(1);
        Assert.False(App.Shown("PopUps/PopUp"));
        Assert.False(App.Shown("AuthCanvas/Authenticator(Clone)"));

        App.Click(App.Menu + "_adMakerButton");
        App.Click(App.PopUp + "_okButton");
        App.RunUntil(() => App.Shown(App.Auth + "_loginer"));
    }

    [Fact]
    public void ALoginViewThatFailsToLoadShowsItsErrorAndLoadsOnTryAgain()
    {
        App.Start(firstRunInProcess: true);
        // A factory that throws makes loading the login view fail, which turns the menu's login
        // click into an error pop-up with the loader hidden.
        PlayerLoopRunner.RegisterPrefab("Prefabs/Authenticator", () => throw new System.Net.WebException("The download failed."));

        App.Click(App.Menu + "_loginButton");
        App.RunUntil(() => App.Shown("PopUps/PopUp"));
        Assert.StartsWith("Error loading asset:", App.Text(App.PopUp + "_description"));
        Assert.False(App.Shown("PopUps/_simpleLoader"));
        // Register is called before OK is pressed, so the load that OK starts again ends in the
        // login view.
        Player.Scenes.Register();
        App.Click(App.PopUp + "_okButton");
        App.RunUntil(() => App.Shown(App.Auth + "_loginer"));
    }

    [Fact]
    public void PopUpsShowTheirTextsAndCallBackTheirButtons()
    {
        App.Start(App.SignedIn(_server, "dave@example.com"));
        var popUps = PopUpManager.Instance;
        string pressed = null;

        popUps.ShowConfirmationPopUp(() => pressed = "yes", "Sure?");
        PlayerLoopRunner.RunFor(1);
        Assert.Equal("Sure?", App.Text(App.PopUp + "_description"));
        App.Click(App.PopUp + "_okButton");
        // The assertion follows the click with no frames run, so the OK callback runs during the
        // click itself.
        Assert.Equal("yes", pressed);
        PlayerLoopRunner.RunFor(1);
        Assert.False(App.Shown("PopUps/PopUp"));

        popUps.ShowErrorPopUp("Failed", () => pressed = "again", () => pressed = "cancel");
        PlayerLoopRunner.RunFor(1);
        App.Click(App.PopUp + "_cancelButton");
        Assert.Equal("cancel", pressed);

        // With a one-second life, the pop-up is listed after 0.5 s and gone after 5.5 s.
        popUps.ShowDisappearingPopUpPrefab("Saved", null, 1f);
        PlayerLoopRunner.RunFor(0.5f);
        Assert.Contains("\"Saved\"", Player.Commands.Show("PopUps"));
        PlayerLoopRunner.RunFor(5);
        Assert.DoesNotContain("\"Saved\"", Player.Commands.Show("PopUps"));

        popUps.ShowLoading();
        Assert.True(App.Shown("PopUps/_simpleLoader") && App.Shown("PopUps/_inputDisablerTransparent"));
        popUps.HideLoading();
        Assert.False(App.Shown("PopUps/_simpleLoader") || App.Shown("PopUps/_inputDisablerTransparent"));
    }

    [Fact]
    public void TheProfileIsSavedOnPauseFocusLossAndQuit()
    {
        App.Start(App.SignedIn(_server, "erin@example.com"));
        App.RunUntil(() => RuntimeData.MyProfileData.name == "erin");

        RuntimeData.MyProfileData.bio = "paused";
        // Each bio is read back right after its event with no frames run, so pause, focus loss and
        // quit each save the profile at once.
        PlayerLoopRunner.SendApplicationPause(true);
        Assert.Contains("paused", App.Saved());
        RuntimeData.MyProfileData.bio = "unfocused";
        PlayerLoopRunner.SendApplicationFocus(false);
        Assert.Contains("unfocused", App.Saved());
        RuntimeData.MyProfileData.bio = "quit";
        Application.Quit();
        Assert.Contains("quit", App.Saved());
    }

    [Fact]
    public void LogOutClearsTheDataAndGoesBackToTheBootSceneAsAGuest()
    {
        App.Start(App.SignedIn(_server, "frank@example.com"));
        App.RunUntil(() => RuntimeData.MyProfileData.name == "frank");
        var id = RuntimeData.MyProfileData.id;
        var world = World.DefaultGameObjectInjectionWorld;

        AppManager.Instance.LogOut();

        Assert.Null(RuntimeData.MyProfileData.AuthData.Token);
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "MyProfileData.json")));
        Assert.NotSame(world, World.DefaultGameObjectInjectionWorld);
        App.RunUntil(() => SceneManager.GetActiveScene().name == "Boot");
        App.RunUntil(() => Object.FindObjectOfType<AppManager>() != null && App.Shown(App.Auth + "_loginer"));
        App.RunUntil(() => _server.Logged($"user {id}: logout").Count == 1);
        // The token is checked again after the boot scene has loaded and the login view has
        // appeared, so booting again does not restore the cleared token.
        Assert.Null(RuntimeData.MyProfileData.AuthData.Token);
    }
}
