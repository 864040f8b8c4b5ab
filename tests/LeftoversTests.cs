/*
 * Drives the samples scene and the full app through the Player command layer to check scripts that
 * sit outside the app's main flow. Covered here are file picking, the arrow-key ball and its
 * following camera, a clip uploaded to the test server and streamed, the back key, inputs rising
 * over the keyboard, page tracking, camera up correction, the earth's fade, the sky video and the
 * profile button's signed-in look. Tests start a scene with StartSamples or App.Start, advance
 * simulated time with PlayerLoopRunner.RunFor or poll with App.RunUntil, then assert on the text
 * Player.Commands.Show renders for a scene path.
 */
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The scripts no scene of the app holds, in the samples scene the Player starts by its option.
/// </summary>
[Collection("Server")]
public class LeftoversTests
{
    /// <summary>
    /// Tests that sign in, sign up or upload reach the shared test server through this fixture's
    /// URL.
    /// </summary>
    private readonly ServerFixture _server;

    /// <summary>
    /// xUnit hands in the Server collection's fixture and builds a new instance for every test, so
    /// this class keeps no state between tests.
    /// </summary>
    public LeftoversTests(ServerFixture server)
    {
        _server = server;
    }

    /// <summary>
    /// Resets the player loop and disposes the default ECS world from an earlier run before
    /// starting the samples scene; the ?. skips disposal when no world exists yet. clipUrl is
    /// passed to the scene start as the clip to load. A tenth of a second of simulated time lets
    /// the scene's start-up run before the test acts.
    /// </summary>
    private static void StartSamples(string clipUrl = "")
    {
        PlayerLoopRunner.Reset();
        Unity.Entities.World.DefaultGameObjectInjectionWorld?.Dispose();
        Player.Scenes.Start(Player.Scenes.SamplesScene, clipUrl);
        PlayerLoopRunner.RunFor(0.1f);
    }

    /// <summary>
    /// Names a file under the system temp folder, e.g. Temp("picked.png") gives
    /// &lt;temp&gt;/leftovers-picked.png; reruns overwrite the same files.
    /// </summary>
    private static string Temp(string name) => Path.Combine(Path.GetTempPath(), "leftovers-" + name);

    [Fact]
    public void APickedPngShowsOnTheImageAndAPickedTextFileOnTheText()
    {
        StartSamples();
        var png = Temp("picked.png");
        // A blank 40x30 texture encoded as PNG, so the image later renders as [picture 40x30].
        File.WriteAllBytes(png, new Texture2D(40, 30).EncodeToPNG());
        var txt = Temp("picked.txt");
        File.WriteAllText(txt, "notes from a file");

        // The panel closed with nothing picked leaves the image empty.
        App.Click("Canvas/OpenFileImage");
        PlayerLoopRunner.RunFor(0.2f);
        Assert.DoesNotContain("[picture", Player.Commands.Show("Canvas/Image"));

        // The file is picked before the button is pressed, so the panel opened by the click
        // returns it.
        App.Do("pick " + png, "picked 1");
        App.Click("Canvas/OpenFileImage");
        App.RunUntil(() => Player.Commands.Show("Canvas").Contains("Image [picture 40x30]"));

        // The text button shows the picked file's contents as the Text's quoted string.
        App.Do("pick " + txt, "picked 1");
        App.Click("Canvas/OpenFileText");
        App.RunUntil(() => Player.Commands.Show("Canvas").Contains("Text \"notes from a file\""));
    }

    [Fact]
    public void TheBallRollsWithTheArrowKeysAndTheCameraKeepsItsOffset()
    {
        StartSamples();
        var ball = Player.Commands.Find("Player").transform;
        var camera = Player.Commands.Find("Main Camera").transform;

        // The number is how long the up arrow stays down; the extra 0.1 s lets the movement settle
        // before reading positions.
        App.Do("key upArrow 1", "released upArrow");
        PlayerLoopRunner.RunFor(0.1f);

        // The axes are negated: up pushes toward negative z.
        Assert.True(ball.position.z < -1f, ball.position.ToString());
        // Up alone gives no sideways push, so x stays exactly zero.
        Assert.Equal(0f, ball.position.x);
        // The camera must sit at the ball plus (0, 10, -10) within 1e-3, so it followed the ball
        // rather than staying where it started.
        Assert.True((camera.position - ball.position - new Vector3(0, 10, -10)).magnitude < 1e-3f);
    }

    [Fact]
    public void TheClipTheServerServesPlaysItsFramesAndSound()
    {
        var clip = Temp("clip.mp4");
        // ffmpeg writes a one-second 64x48, 30 fps test pattern with a sine tone; -shortest ends
        // at the shorter stream. WaitForExit makes sure the file is complete before it is read
        // below. ffmpeg must be on the PATH.
        Process.Start(new ProcessStartInfo("ffmpeg", $"-v error -y -f lavfi -i testsrc=size=64x48:rate=30:duration=1 -f lavfi -i sine=duration=1 -shortest -pix_fmt yuv420p \"{clip}\"") { UseShellExecute = false }).WaitForExit();
        var token = RequestManagerTests.SignUp(_server, "clip@example.com", "password1");
        string url;
        using (var client = new HttpClient())
        {
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
            // Uploads the clip as the multipart field files[]; the reply's first media path is the
            // URL the scene plays.
            var form = new MultipartFormDataContent { { new ByteArrayContent(File.ReadAllBytes(clip)), "files[]", "clip.mp4" } };
            url = JObject.Parse(client.PostAsync(_server.Url + "/api/users/media/add", form).Result.Content.ReadAsStringAsync().Result)["medias"][0]["path"].Value<string>();
        }

        // The audio source must report playing and the raw image must carry the clip's 64x48 frame
        // size.
        StartSamples(url);
        App.RunUntil(() => Player.Commands.Show("Canvas/Video/_audioSource").Contains("[playing]"));
        Assert.Contains("_rawImage [picture 64x48]", Player.Commands.Show("Canvas/Video"));

        // A clip the server doesn't have shows nothing.
        StartSamples(_server.Url + "/media/missing.mp4");
        // A full second of simulated time lets the failed request finish, so the missing picture
        // and playback aren't just still loading.
        PlayerLoopRunner.RunFor(1f);
        var shown = Player.Commands.Show("Canvas/Video");
        Assert.DoesNotContain("[picture", shown);
        Assert.DoesNotContain("[playing]", shown);
    }

    [Fact]
    public void TheSystemBackClosesTheDocumentOverTheLoginView()
    {
        App.Start();
        // Login view path under the auth screen; the trailing slash lets child names be appended.
        const string login = App.Auth + "_loginer/";
        App.RunUntil(() => App.Shown(login));

        // The terms document opens over the login view; escape closes only the document and leaves
        // the login view shown.
        App.Click(login + "_termsAndConditionsOpenerButton");
        Assert.True(App.Shown(App.Auth + "TermsAndConditions"));
        App.Do("key escape 0.1", "released escape");
        Assert.False(App.Shown(App.Auth + "TermsAndConditions"));
        Assert.True(App.Shown(login));

        // Back with no document open leaves the login view as it is.
        App.Do("key escape 0.1", "released escape");
        Assert.True(App.Shown(login));
    }

    private const string FirstView = "Canvas/MyProfile(Clone)/_firstView/";

    /// <summary>
    /// Starts without signing in, skips authentication from the login view, then opens my profile
    /// from the menu. It returns once the bio input is shown, so callers can act on the first view
    /// at once.
    /// </summary>
    private static void OpenMyProfile()
    {
        App.Start();
        App.RunUntil(() => App.Shown(App.Auth + "_loginer"));
        App.Click(App.Auth + "_loginer/_skipAuthenticationButton1");
        App.RunUntil(() => App.Shown(App.Menu + "_myProfileButton"));
        App.Click(App.Menu + "_myProfileButton");
        App.RunUntil(() => App.Shown(FirstView + "_bio"));
    }

    [Fact]
    public void ASelectedInputRisesOntoTheKeyboardAndGoesBackWhenItCloses()
    {
        OpenMyProfile();
        // The bio's dump at rest, compared below against the raised and the restored states.
        var resting = Player.Commands.Show(FirstView + "_bio");

        App.Do("click " + FirstView + "_bio", "selected");
        PlayerLoopRunner.RunFor(0.2f);
        // Selected, the bio spans y 768 to 868 across the 1080-wide screen. The dump notes the
        // keyboard over the bottom 768 px, so the input sits right on top of it.
        Assert.StartsWith("_bio on screen from (0.00, 768.00) to (1080.00, 868.00)", Player.Commands.Show(FirstView + "_bio"));
        Assert.Contains("[on-screen keyboard over the bottom 768 px]", Player.Commands.Show(FirstView + "_bio"));
        // Only the selected input rises.
        Assert.Equal(resting.Replace("_bio", "_name"), Player.Commands.Show(FirstView + "_name").Replace("[on-screen keyboard over the bottom 768 px]\n", "").Replace("\r", ""));

        App.Type(FirstView + "_bio", "I sell bikes");
        PlayerLoopRunner.RunFor(0.2f);
        // After typing, the bio is back at rest, matching the resting dump except that its empty
        // quoted text now holds the typed words.
        Assert.Equal(resting.Replace("\"\"", "\"I sell bikes\""), Player.Commands.Show(FirstView + "_bio"));
    }

    [Fact]
    public void OpeningAndClosingAPageSetsTheCurrentPage()
    {
        OpenMyProfile();
        Assert.Equal(Page.MyProfile, RuntimeData.CurrentPage);

        // The back button removes the page, and CurrentPage falls back to Desktop once it is gone.
        App.Click(FirstView + "_backButton");
        App.RunUntil(() => !App.Shown("Canvas/MyProfile(Clone)"));
        Assert.Equal(Page.Desktop, RuntimeData.CurrentPage);
    }

    /// <summary>
    /// Signed in with the sticks on, the camera's idle ride ended by a key.
    /// </summary>
    private void StartFlying(string login)
    {
        // App.SignedIn gives saved sign-in data for the login. A positive profile id shows the
        // profile has loaded before the sticks are enabled.
        App.Start(App.SignedIn(_server, login));
        App.RunUntil(() => RuntimeData.MyProfileData.id > 0);
        App.Click("Canvas/Sticks/_head/_sticksEnablerButton");
        // Waits out the media swapping animation before the key press.
        App.RunUntil(() => !RuntimeData.IsMediasSwapingAnimationActive);
        App.Do("key w 0.1", "released w");
    }

    [Fact]
    public void TheCameraInTheUpCorrectionVolumeKeepsWorldUpAndIsFreeAfter()
    {
        StartFlying("upright@example.com");
        // The camera's parent is rolled 40 degrees about z and placed at two spots.
        var viewport = Camera.main.transform.parent;
        var rolled = Quaternion.Euler(0, 0, 40);
        // At (0, 60, 0), inside the correction volume, the viewport's up is pulled back to within
        // 0.1 degrees of world up within 0.2 s.
        viewport.SetPositionAndRotation(new Vector3(0, 60, 0), rolled);
        PlayerLoopRunner.RunFor(0.2f);
        Assert.InRange(Vector3.Angle(viewport.up, Vector3.up), 0, 0.1f);

        // At (0, 0, -40), outside the volume, the 40-degree roll stays between 39.9 and 40.1
        // degrees, so the correction no longer acts.
        viewport.SetPositionAndRotation(new Vector3(0, 0, -40), rolled);
        PlayerLoopRunner.RunFor(0.2f);
        Assert.InRange(Vector3.Angle(viewport.up, Vector3.up), 39.9f, 40.1f);
    }

    [Fact]
    public void TheEarthFadesAndItsOutlineThinsAsTheCameraComesClose()
    {
        StartFlying("near@example.com");
        var earth = Player.Commands.Find("Universe/Earth/_planet").GetComponent<Renderer>();
        var camera = Camera.main.transform;
        // Reads the base color alpha from the renderer's material instance.
        float Alpha() => earth.material.GetColor("_BaseColor").a;
        // Reads the private _material field of MaterialFloatSeterByDistance by reflection, then
        // its _OutlineWidth float.
        float Outline() => earth.GetComponent<Utility.MaterialFloatSeterByDistance>() is var s
            ? ((Material)typeof(Utility.MaterialFloatSeterByDistance).GetField("_material", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(s)).GetFloat("_OutlineWidth") : 0;

        // At 20 units from the earth the alpha lies in 0.33..0.34 and the outline near 0.01. At
        // 100 units the alpha is 1 to three decimals and the outline near 0.0197, so both grow
        // with distance.
        camera.position = new Vector3(0, 0, -20);
        camera.LookAt(Vector3.zero);
        PlayerLoopRunner.RunFor(0.2f);
        Assert.InRange(Alpha(), 0.33f, 0.34f);
        Assert.InRange(Outline(), 0.01f, 0.0101f);

        camera.position = new Vector3(0, 0, -100);
        camera.LookAt(Vector3.zero);
        PlayerLoopRunner.RunFor(0.2f);
        Assert.Equal(1, Alpha(), 3);
        Assert.InRange(Outline(), 0.0196f, 0.0198f);
    }

    [Fact]
    public void TheSkyVideoPlaysWhileItsSphereIsInView()
    {
        StartFlying("sky@example.com");
        var video = Player.Commands.Find("SphereVideo").GetComponent<UnityEngine.Video.VideoPlayer>();
        var camera = Camera.main.transform;
        // Looking at the origin from z = -40 puts the sphere in view and the video plays; turning
        // to face (0, 0, -80) pauses it.
        camera.position = new Vector3(0, 0, -40);
        camera.LookAt(Vector3.zero);
        App.RunUntil(() => video.isPlaying);
        camera.LookAt(new Vector3(0, 0, -80));
        App.RunUntil(() => video.isPaused);
    }

    [Fact]
    public void TheMyProfileButtonShowsItsSignedInLookOnceSignedIn()
    {
        // The account exists before start, so the login below can succeed.
        RequestManagerTests.SignUp(_server, "button@example.com", "password1");
        App.Start(firstRunInProcess: true);
        const string button = App.Menu + "_myProfileButton/";
        // Started without saved sign-in data, only the not-signed-in variant of the button shows.
        App.RunUntil(() => App.Shown(button + "_notAuthentificatedButton"));
        Assert.False(App.Shown(button + "_authentificatedButton"));

        App.Click(App.Menu + "_loginButton");
        App.RunUntil(() => App.Shown(App.Auth + "_loginer"));
        App.Type(App.Auth + "_loginer/_usernameInput", "button@example.com");
        App.Type(App.Auth + "_loginer/_passwordInput", "password1");
        App.Click(App.Auth + "_loginer/_loginButton");
        App.RunUntil(() => App.Shown(button + "_authentificatedButton"));
        Assert.False(App.Shown(button + "_notAuthentificatedButton"));
        // After login, the signed-in variant carries a 64x64 picture.
        Assert.Contains("[picture 64x64]", Player.Commands.Show(button + "_authentificatedButton"));
    }
}
