using System.Globalization;
using System.Linq;
using System.Reflection;
using Cinemachine;
using UnityEngine;
using Xunit;

/// <summary>
/// The game mode from the start: a tapped object followed by the camera, and the bicycle ridden over
/// the sponsored ads, with the pointer and the sticks.
/// </summary>
[Collection("Server")]
public class GameModeTests
{
    private const string FollowExit = "Canvas/CamFollowExit";
    private readonly ServerFixture _server;

    public GameModeTests(ServerFixture server)
    {
        _server = server;
    }

    private static Transform Of(string path) => Player.Commands.Find(path).transform;

    /// <summary>
    /// Leaves the camera's ride by its button and puts the view 40 below and in front of the object,
    /// so it shows in the upper half of the screen, clear of the sticks and the menu; returns the
    /// tap on it and one beside it.
    /// </summary>
    private static (string on, string beside) LookAt(Transform target)
    {
        if (App.Shown("Canvas/CamRideExit"))
            App.Click("Canvas/CamRideExit");
        Of("Viewport").SetPositionAndRotation(target.position + new Vector3(0, -10, -40), Quaternion.identity);
        PlayerLoopRunner.RunFor(0.1f);
        var point = Camera.main.WorldToScreenPoint(target.position);
        string Tap(float x) => string.Format(CultureInfo.InvariantCulture, "tap {0:F0} {1:F0}", x, point.y);
        return (Tap(point.x), Tap(point.x + 300));
    }

    private static CinemachineVirtualCamera FollowCamera => Camera.main.GetComponent<CameraController>().followObjectCamera;

    [Fact]
    public void ATappedSatelliteIsFollowedAndExitPutsItBackOnItsOrbit()
    {
        App.Start(firstRunInProcess: true);
        Assert.False(App.Shown(FollowExit));
        var satellite = Of("Universe/MoonOrbit/Satellite");
        var (place, orbit) = (satellite.localPosition, satellite.parent);
        var (on, beside) = LookAt(satellite);
        Assert.False(App.Shown("Canvas/CamRideExit"));

        App.Do(beside, "tapped");
        PlayerLoopRunner.RunFor(1);
        Assert.False(App.Shown(FollowExit));
        App.Do(on, "tapped");
        PlayerLoopRunner.RunFor(0.2f);
        Assert.True(App.Shown(FollowExit));
        Assert.True(FollowCamera.gameObject.activeSelf);
        Assert.Same(satellite, FollowCamera.Follow);
        Assert.Same(orbit.parent, satellite.parent);

        // Detached, it stays while the orbit turns on; exit brings it back to its place over 5 s.
        PlayerLoopRunner.RunFor(3);
        Assert.True(Vector3.Distance(place, orbit.InverseTransformPoint(satellite.position)) > 0.2f);
        App.Click(FollowExit);
        Assert.False(App.Shown(FollowExit));
        Assert.Same(orbit, satellite.parent);
        Assert.True(FollowCamera.gameObject.activeSelf);
        PlayerLoopRunner.RunFor(5.5f);
        Assert.True(Vector3.Distance(place, satellite.localPosition) < 0.01f);
        Assert.False(FollowCamera.gameObject.activeSelf);
    }

    [Fact]
    public void TheBicycleRidesOverTheLinedUpAdsSteersDrivesBrakesAndLeavesWhenItFalls()
    {
        WorldFeedTests.MakeAds(_server, "bikeseller@example.com");
        App.Start(App.SignedIn(_server, "rider@example.com"));
        var bicycle = Of("World/SingleAds/SingleAd/Bicycle");
        var ad = bicycle.parent;
        App.RunUntil(() => bicycle.gameObject.activeInHierarchy && ad.localScale.x > 9.9f);
        var other = Of("World/SingleAds").GetChild(1);
        App.RunUntil(() => other.gameObject.activeSelf);
        PlayerLoopRunner.RunFor(1);
        var otherPlace = other.position;
        App.Click("Canvas/Sticks/_head/_sticksEnablerButton");
        PlayerLoopRunner.RunFor(1.5f);
        var bike = bicycle.GetComponent<Bicycle>();
        var (front, back) = (Of("World/SingleAds/SingleAd/Bicycle/FrontWheel/_wheelCollider").GetComponent<WheelCollider>(),
            Of("World/SingleAds/SingleAd/Bicycle/BackWheel/_wheelCollider").GetComponent<WheelCollider>());
        var (on, beside) = LookAt(bicycle);

        App.Do(beside, "tapped");
        PlayerLoopRunner.RunFor(1);
        Assert.False(RuntimeData.GameMode);
        Assert.False(bike.enabled);
        App.Do(on, "tapped");
        PlayerLoopRunner.RunFor(0.2f);
        Assert.True(App.Shown(FollowExit));
        Assert.True(App.Shown("Canvas/GameModePanel"));
        Assert.True(RuntimeData.GameMode && bike.enabled && front.enabled && back.enabled);
        Assert.False(bicycle.GetComponent<Rigidbody>().isKinematic);
        Assert.True(App.Shown("World/SingleAds/SingleAd/Bicycle/BackWheel/_slipParticle"));
        Assert.True(FollowCamera.gameObject.activeSelf);
        Assert.Same(bicycle, FollowCamera.Follow);
        // The other ad is the first step of the stairs, the ridden one on top; neither turns to the
        // camera while riding.
        var steps = Enumerable.Range(0, ad.parent.childCount).Count(i => ad.parent.GetChild(i).gameObject.activeSelf) - 1;
        Assert.Equal(new Vector3(0, 87, -200), other.position);
        Assert.Equal(87 + 170 * steps, ad.position.y, 3);
        Assert.False(other.GetComponent<LookToCamOnBecameVisible>().enabled);
        // No input: braked.
        Assert.Equal("Brake: 10000", App.Text("Canvas/GameModePanel/Brake"));
        Assert.Equal("Ground: False", App.Text("Canvas/GameModePanel/Ground"));

        // The right stick steers the front wheel and the handlebar to the full 30 degrees at 90 a second.
        App.Do("press 810 300", "pressed");
        PlayerLoopRunner.RunFor(0.1f);
        App.Do("move 910 300", "moved");
        PlayerLoopRunner.RunFor(0.15f);
        Assert.InRange(front.steerAngle, 3, 25);
        PlayerLoopRunner.RunFor(0.5f);
        Assert.Equal(30, front.steerAngle, 3);
        Assert.Equal(30, Of("World/SingleAds/SingleAd/Bicycle/Steer").localEulerAngles.y, 3);
        App.Do("release", "released");
        PlayerLoopRunner.RunFor(0.5f);
        Assert.Equal(0, front.steerAngle, 3);

        // The left stick drives the back wheel, which lets the brakes go; letting go brakes again.
        App.Do("press 270 300", "pressed");
        PlayerLoopRunner.RunFor(0.1f);
        App.Do("move 270 400", "moved");
        PlayerLoopRunner.RunFor(0.3f);
        Assert.Equal(500, back.motorTorque, 3);
        Assert.Equal(0, back.brakeTorque + front.brakeTorque, 3);
        Assert.Equal("Torque: 500", App.Text("Canvas/GameModePanel/Torque"));
        Assert.Equal("Brake: 0", App.Text("Canvas/GameModePanel/Brake"));
        App.Do("release", "released");
        PlayerLoopRunner.RunFor(0.2f);
        Assert.Equal(0, back.motorTorque, 3);
        Assert.Equal(10000, back.brakeTorque, 3);

        // The game-mode panel shows in front of the camera within 9 seconds.
        var panel = (WorldMediaObjectController)typeof(MediaManager).GetField("_mediaObj", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(Object.FindObjectOfType<MediaManager>());
        var view = Camera.main.transform;
        App.RunUntil(() => panel.gameObject.activeSelf && Vector3.Dot(panel.transform.position - view.position, view.forward) > 99);
        // Filled again where it is seen, with a video ad, it plays it.
        var (shown, video) = (panel.AdAndOwnerData, panel.GetComponentInChildren<UnityEngine.Video.VideoPlayer>(true));
        App.RunUntil(() => panel.AdAndOwnerData != shown && panel.AdAndOwnerData?.adAlbomData.medias[0] is IVideo && video.isPrepared);
        PlayerLoopRunner.RunFor(0.2f);
        Assert.True(video.isPlaying);

        // With no solver, the fall gravity would give is a velocity set on the body: 500 below the
        // start it leaves game mode, stops, and goes back onto its ad over 5 s.
        var top = bicycle.position.y;
        bicycle.GetComponent<Rigidbody>().linearVelocity = Vector3.down * 400;
        App.RunUntil(() => !RuntimeData.GameMode);
        Assert.True(bicycle.position.y < top - 500);
        Assert.False(App.Shown(FollowExit) || App.Shown("Canvas/GameModePanel") || panel.gameObject.activeSelf);
        Assert.False(bike.enabled || front.enabled);
        Assert.True(bicycle.GetComponent<Rigidbody>().isKinematic);
        PlayerLoopRunner.RunFor(5.5f);
        Assert.True(Vector3.Distance(new Vector3(0, 0, 0.6f), bicycle.localPosition) < 0.001f);
        Assert.False(FollowCamera.gameObject.activeSelf);

        // A minute later the ads go back to their places and turn to the camera again.
        var (step, sleep) = (PlayerLoopRunner.FixedStep, PlayerLoopRunner.FixedStepSleepMs);
        (PlayerLoopRunner.FixedStep, PlayerLoopRunner.FixedStepSleepMs) = (Time.maximumDeltaTime, 0);
        PlayerLoopRunner.RunFor(56);
        (PlayerLoopRunner.FixedStep, PlayerLoopRunner.FixedStepSleepMs) = (step, sleep);
        Assert.Equal(otherPlace, other.position);
        Assert.True(other.GetComponent<LookToCamOnBecameVisible>().enabled);
    }

    [Fact]
    public void TheBicycleOnItsSideAndStillIsSetUprightFacingTheSameWay()
    {
        WorldFeedTests.MakeAds(_server, "tipseller@example.com");
        App.Start(App.SignedIn(_server, "tipper@example.com"));
        var bicycle = Of("World/SingleAds/SingleAd/Bicycle");
        App.RunUntil(() => bicycle.gameObject.activeInHierarchy && bicycle.parent.localScale.x > 9.9f);
        App.Click("Canvas/Sticks/_head/_sticksEnablerButton");
        PlayerLoopRunner.RunFor(1.5f);
        App.Do(LookAt(bicycle).on, "tapped");
        PlayerLoopRunner.RunFor(0.2f);
        Assert.True(RuntimeData.GameMode);

        // Turned and fallen on its side: the frame after, it is found crashed, and the next it stands
        // again, facing the same way.
        var heading = Quaternion.Euler(0, 45, 0) * Vector3.ProjectOnPlane(bicycle.forward, Vector3.up);
        bicycle.rotation = Quaternion.AngleAxis(90, heading) * Quaternion.LookRotation(heading);
        PlayerLoopRunner.Step();
        PlayerLoopRunner.Step();
        Assert.InRange(Vector3.Angle(Vector3.up, bicycle.up), 0, 1);
        Assert.InRange(Vector3.Angle(heading, bicycle.forward), 0, 1);
    }
}
