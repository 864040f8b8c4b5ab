/*
 * Exercises RequestManager's requests against the shared test server without any UI. Call turns a
 * request that takes a success callback and an error callback into one tuple, running
 * PlayerLoopRunner frames until either callback fires. SignUp uses Call to request a verification
 * code, then completes registration with the code the server logged. Other test classes reuse both
 * helpers, and SignIn also puts the token into RuntimeData for later requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Data.Response;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[Collection("Server")]
public class RequestManagerTests
{
    /// <summary>
    /// DownloadTexture takes a MonoBehaviour as its first argument, and this empty component fills
    /// it.
    /// </summary>
    private class Owner : MonoBehaviour { }

    private readonly ServerFixture _server;

    public RequestManagerTests(ServerFixture server)
    {
        _server = server;
        PlayerLoopRunner.Reset();
    }

    /// <summary>
    /// Starts a request and runs frames until one of its callbacks arrives.
    /// </summary>
    public static (T result, int code, string error) Call<T>(Action<Action<T>, Action<int, string>> request)
    {
        var done = false;
        (T, int, string) outcome = default;
        // Success stores (result, 0, null), and failure stores (default, code, message). Because a
        // failure can also carry code 0, callers check the code and show the error text when the
        // check fails.
        request(r => { outcome = (r, 0, null); done = true; }, (c, e) => { outcome = (default, c, e); done = true; });
        // If the runner gives up before either callback fires, the test fails with "no answer".
        Assert.True(PlayerLoopRunner.RunUntil(() => done), "no answer");
        return outcome;
    }

    /// <summary>
    /// A new account through the app's registration request and the code the server logged.
    /// </summary>
    public static string SignUp(ServerFixture server, string login, string password)
    {
        // Step one sends the login and password and returns a token that names the pending
        // registration.
        var (verification, code, error) = Call<AuthVerification>((ok, err) => RequestManager.RequireSignUpVerificationCode(login, password, ok, err));
        Assert.True(code == 0, error);
        // Step two sends that token with the code the server wrote to its log for this login.
        var answer = server.Post("/api/auth/register/verify", ("token", verification.Data.Token), ("code", server.CodeFor(login)));
        return JObject.Parse(answer)["Data"]["Token"].Value<string>();
    }

    private string SignIn(string login)
    {
        SignUp(_server, login, "password1");
        // Signs in after signing up, and stores the token in RuntimeData, where later requests in
        // these tests find it.
        var token = Call<Login>((ok, err) => RequestManager.Login(login, "password1", ok, err)).result.token;
        RuntimeData.MyProfileData = new MyProfileData { AuthData = new AuthData { Username = login, Token = token } };
        return token;
    }

    [Fact]
    public void SignInWithAPasswordAndAWrongOneIsRefused()
    {
        SignUp(_server, "signin@example.com", "password1");

        var (login, code, _) = Call<Login>((ok, err) => RequestManager.Login("signin@example.com", "password1", ok, err));
        Assert.Equal(0, code);
        Assert.False(string.IsNullOrEmpty(login.token));

        var refused = Call<Login>((ok, err) => RequestManager.Login("signin@example.com", "password2", ok, err));
        // A wrong password reaches the error callback with the server's 401.
        Assert.Equal(401, refused.code);
    }

    [Fact]
    public void WithNoConnectionSignInAndTheSignUpCodeAnswerNoResponse()
    {
        // Nothing listens on port 1 of this machine.
        const string offline = "http://127.0.0.1:1/api/auth/";

        // The requests are built directly with the unreachable address, so the Hosts setting does
        // not apply.
        var login = Call<Login>((ok, err) => new Request.LoginPost("a@example.com", "password1", offline + "login", ok, err).Get());
        var code = Call<AuthVerification>((ok, err) =>
            new Request.RequireSignUpVerificationCodePostRequest("a@example.com", "password1", offline + "register", ok, err).Get());

        // Code 0 with a message: no response arrived.
        Assert.Equal((0, 0), (login.code, code.code));
        Assert.NotNull(login.error);
        Assert.NotNull(code.error);
    }

    [Fact]
    public void FetchMyProfile()
    {
        SignIn("me@example.com");

        var (profile, code, error) = Call<MyProfileData>(RequestManager.GetMyProfileData);

        Assert.True(code == 0, error);
        // The server derives the name from the part of the email before the @.
        Assert.Equal(("me", "me@example.com"), (profile.name, profile.email));
        Assert.True(profile.id > 0);
    }

    [Fact]
    public void PostAPersonalAlbumWhoseImageDownloads()
    {
        SignIn("album@example.com");
        var texture = new Texture2D(4, 3);
        var album = new MyPersonalAlbomData { medias = new List<MediaData> { new PersonalImageData("beach.png", "beach", "at noon", texture) } };

        var (posted, code, error) = Call<MyPersonalAlbomData>((ok, err) => RequestManager.PostPersonalAlbom(album, ok, err));

        Assert.True(code == 0, error);
        Assert.True(posted.id > 0);
        var path = posted.medias[0].path;
        Assert.StartsWith(_server.Url, path);
        // The downloaded texture must keep the 4 by 3 size it was uploaded with.
        var owner = new GameObject("owner").AddComponent<Owner>();
        Texture2D downloaded = null;
        RequestManager.DownloadTexture(owner, path, t => downloaded = t);
        Assert.True(PlayerLoopRunner.RunUntil(() => downloaded != null));
        Assert.Equal((4, 3), (downloaded.width, downloaded.height));
        var mine = Call<MyProfileData>(RequestManager.GetMyProfileData).result;
        Assert.Equal("beach", Assert.IsType<PersonalImageData>(Assert.Single(mine.personalAlboms).medias[0]).title);
    }

    [Fact]
    public void TheFeedHoldsAnAdOnceItIsActive()
    {
        SignIn("seller@example.com");
        var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var ad = new MyAdAlbomData { link = "http://shop", duration = 3, medias = new List<MediaData>
            { new AdImageData("bike.jpg", "bike", "red", 12.5f, new Texture2D(2, 2)) } };

        var (posted, code, error) = Call<MyAdAlbomData>((ok, err) => RequestManager.PostAdAlbom(ad, ok, err));
        Assert.True(code == 0, error);
        // A new ad starts in review and is left out of the feed.
        Assert.Equal(AdStatus.InReview, posted.status);
        Assert.DoesNotContain(Call<List<AdAndOwnerData>>(RequestManager.GetFeedAlboms).result, a => a.adAlbomData.id == posted.id);

        // The admin endpoint makes the ad Active, and after that the feed holds it exactly once,
        // with its owner's name.
        _server.Post($"/admin/posts/{posted.id}/status", ("status", "Active"));

        var feed = Call<List<AdAndOwnerData>>(RequestManager.GetFeedAlboms).result;
        var shown = Assert.Single(feed, a => a.adAlbomData.id == posted.id);
        Assert.Equal("seller", shown.profileShortData.name);
        Assert.Equal("bike", ((AdImageData)shown.adAlbomData.medias[0]).title);
        // The camera made for this test is destroyed at its end.
        UnityEngine.Object.DestroyImmediate(camera.gameObject);
    }
}
