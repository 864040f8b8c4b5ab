using System;
using System.Globalization;
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.VFX;
using Xunit;

/// <summary>
/// The world's pointer, keys, sticks, zoom, camera states, planets and camera effects, driven from
/// the start with the typed commands.
/// </summary>
[Collection("Server")]
public class WorldInputTests
{
    private const string Earth = "Universe/Earth/_planet";
    private const string Camera = "Viewport/Main Camera";
    private readonly ServerFixture _server;

    public WorldInputTests(ServerFixture server)
    {
        _server = server;
    }

    private static Transform Of(string path) => Player.Commands.Find(path).transform;

    private static string At(Vector3 world, string command = "tap")
    {
        var point = UnityEngine.Camera.main.WorldToScreenPoint(world);
        return string.Format(CultureInfo.InvariantCulture, "{0} {1:F0} {2:F0}", command, point.x, point.y);
    }

    /// <summary>
    /// How far the object turns over the seconds.
    /// </summary>
    private static float Turn(Transform transform, float seconds)
    {
        var before = transform.rotation;
        PlayerLoopRunner.RunFor(seconds);
        return Quaternion.Angle(before, transform.rotation);
    }

    /// <summary>
    /// A media panel as the world shows one, on its layer, at a place in the world.
    /// </summary>
    private static WorldMedia Panel(Vector3 position)
    {
        var panel = new GameObject("Panel") { layer = LayerMask.NameToLayer("WorldMedia") };
        panel.SetActive(false);
        panel.transform.position = position;
        panel.transform.localScale = Vector3.one * 2;
        panel.AddComponent<Collider>();
        var media = panel.AddComponent<WorldMedia>();
        new Player.SceneBuilder().Fill(media);
        Player.SceneBuilder.Set(media, "_baseMaterialPrototype", Player.Scenes.Blank("Panel"));
        panel.SetActive(true);
        return media;
    }

    private class Clickable : MonoBehaviour, IClickable
    {
        public int clicks;
        public void OnObjectClicked() => clicks++;
    }

    /// <summary>
    /// The world flies, pivots and turns out of the swiping feed (a guest's world): signed in,
    /// with the sticks on.
    /// </summary>
    private void StartOutOfTheSwipingFeed(string login = null)
    {
        App.Start(App.SignedIn(_server, login ?? System.Guid.NewGuid().ToString("N") + "@example.com"));
        App.RunUntil(() => RuntimeData.MyProfileData.id > 0);
        App.Click("Canvas/Sticks/_head/_sticksEnablerButton");
        App.RunUntil(() => !RuntimeData.IsMediasSwapingAnimationActive);
        PlayerLoopRunner.RunFor(0.5f);
    }

    [Fact]
    public void TapsDragsAndHoldsReachTheWorldUnlessTheUIIsUnderThePointer()
    {
        StartOutOfTheSwipingFeed();
        var earth = Of(Earth);
        int clicks = 0, doubles = 0, holds = 0, holdEnds = 0;
        Action<GameObject> click = _ => clicks++, twice = _ => doubles++;
        Action hold = () => holds++, holdEnd = () => holdEnds++;
        InputManager.OnClickRaycasted += click;
        InputManager.OnDoubleClickRaycasted += twice;
        InputManager.OnHolded += hold;
        InputManager.OnHoldCanceled += holdEnd;
        try
        {
            // The sticks' button is UI: the tap goes to it (the sticks go off, and back on), not to the world.
            App.Do("tap 980 1820", "tapped");
            PlayerLoopRunner.RunFor(1.5f);
            Assert.Equal(0, clicks);
            Assert.True(RuntimeData.IsMediasSwapingAnimationActive);
            App.Do("tap 980 1820", "tapped");
            App.RunUntil(() => !RuntimeData.IsMediasSwapingAnimationActive);

            // A press and drag on the Earth spins it on after the release; a tap off the globe stops it.
            App.Do(At(earth.position + Vector3.up * 3, "press"), "pressed");
            // Longer than a tap.
            foreach (var x in new[] { 600, 680, 760 })
            {
                PlayerLoopRunner.RunFor(0.1f);
                App.Do($"move {x} 1100", "moved");
            }
            App.Do("release", "released");
            Assert.InRange(Turn(earth, 0.5f), 20, 360);
            PlayerLoopRunner.RunFor(0.5f);
            App.Do("tap 100 1700", "tapped");
            Assert.InRange(Turn(earth, 0.5f), 0, 2);
            Assert.Equal((0, 0), (clicks, doubles));

            var clickable = new GameObject("Clickable", typeof(Collider), typeof(Clickable)) { layer = LayerMask.NameToLayer("WorldMedia") };
            clickable.transform.position = UnityEngine.Camera.main.transform.position + UnityEngine.Camera.main.transform.forward * 10 + UnityEngine.Camera.main.transform.right * 3;
            App.Do(At(clickable.transform.position), "tapped");
            PlayerLoopRunner.RunFor(0.5f);
            Assert.Equal(1, clickable.GetComponent<Clickable>().clicks);
            App.Do(At(clickable.transform.position), "tapped");
            App.Do(At(clickable.transform.position), "tapped");
            Assert.Equal(1, doubles);

            App.Do("press 100 1700", "pressed");
            PlayerLoopRunner.RunFor(1.2f);
            App.Do("release", "released");
            PlayerLoopRunner.RunFor(0.1f);
            Assert.Equal((1, 1), (holds, holdEnds));
        }
        finally
        {
            InputManager.OnClickRaycasted -= click;
            InputManager.OnDoubleClickRaycasted -= twice;
            InputManager.OnHolded -= hold;
            InputManager.OnHoldCanceled -= holdEnd;
        }
    }

    [Fact]
    public void KeysAndSticksFlyTheCameraOnceSignedIn()
    {
        StartOutOfTheSwipingFeed("pilot@example.com");
        var viewport = Of("Viewport");

        // The first key ends the idle ride; then each start ramps the speed up from zero, and shift
        // goes five times as fast.
        App.Do("key w 0.5", "released w");
        var start = viewport.position;
        App.Do("key w 1", "released w");
        var ramped = Vector3.Distance(start, viewport.position);
        Assert.InRange(ramped, 7, 13);
        start = viewport.position;
        App.Do("key shift+w 1", "released shift+w");
        Assert.InRange(Vector3.Distance(start, viewport.position), 4 * ramped, 6 * ramped);

        Assert.True(App.Shown("Canvas/LeftStick") && App.Shown("Canvas/RightStick") && App.Shown("Canvas/MiddleStick"));
        start = viewport.position;
        App.Do("press 270 300", "pressed");
        PlayerLoopRunner.RunFor(0.1f);
        App.Do("move 270 400", "moved");
        PlayerLoopRunner.RunFor(1);
        App.Do("release", "released");
        PlayerLoopRunner.RunFor(0.1f);
        Assert.InRange(Vector3.Dot(viewport.position - start, viewport.forward), 5, 20);
        var facing = viewport.forward;
        App.Do("press 810 300", "pressed");
        PlayerLoopRunner.RunFor(0.1f);
        App.Do("move 910 300", "moved");
        PlayerLoopRunner.RunFor(1);
        App.Do("release", "released");
        Assert.InRange(Vector3.Angle(facing, viewport.forward), 30, 90);

        // Another page hides the sticks; back on the world they come again.
        SticksManager.Instance.OnOtherGUIVisibled();
        Assert.False(App.Shown("Canvas/LeftStick"));
        SticksManager.Instance.OnOtherGUIInvisibled();
        PlayerLoopRunner.RunFor(1.5f);
        Assert.True(App.Shown("Canvas/LeftStick"));

        // Their button clicked on as it switched them on, and clicks off as it switches them off.
        var clicks = Player.Commands.Find("Canvas/Sticks/_head/_sticksEnablerButton").GetComponent<AudioSource>();
        Assert.Equal("On", clicks.clip.name);
        App.Click("Canvas/Sticks/_head/_sticksEnablerButton");
        Assert.True(clicks.isPlaying);
        Assert.Equal("Off", clicks.clip.name);
    }

    [Fact]
    public void APanelTappedIsPivotedOnAndPinchAndWheelZoomTillItIsLeft()
    {
        StartOutOfTheSwipingFeed();
        var panel = Panel(new Vector3(0, 2, -30)).gameObject;
        var camera = Of(Camera);

        App.Do(At(panel.transform.position), "tapped");
        PlayerLoopRunner.RunFor(1);
        Assert.Same(panel, RuntimeData.PivotedObject);
        Assert.Equal(-2.5f, camera.localPosition.z, 2);

        // Two fingers spread (zoom in), then pinch back (zoom out); the wheel zooms too.
        App.Do("press 440 1700", "pressed");
        App.Do("press 640 1700 2", "pressed");
        PlayerLoopRunner.RunFor(0.3f);
        App.Do("move 430 1700", "moved");
        App.Do("move 650 1700 2", "moved");
        PlayerLoopRunner.RunFor(0.1f);
        var near = -camera.localPosition.z;
        Assert.InRange(near, 1.5f, 2.4f);
        App.Do("move 440 1700", "moved");
        App.Do("move 640 1700 2", "moved");
        PlayerLoopRunner.RunFor(0.1f);
        App.Do("release 2", "released");
        App.Do("release", "released");
        Assert.Equal(2.5f, -camera.localPosition.z, 1);
        App.Do("wheel -20", "scrolled");
        PlayerLoopRunner.RunFor(0.1f);
        Assert.InRange(-camera.localPosition.z, 2.8f, 3.5f);
        Assert.Same(panel, RuntimeData.PivotedObject);

        // Zoomed in past the nearest distance, the camera leaves the panel.
        App.Do("wheel 200", "scrolled");
        PlayerLoopRunner.RunFor(0.1f);
        Assert.Null(RuntimeData.PivotedObject);
    }

    [Fact]
    public void TheCameraRidesThenFollowsGoesInsideFliesToAndLeavesAPanel()
    {
        StartOutOfTheSwipingFeed();
        var viewport = Of("Viewport");
        var camera = Of(Camera);
        var earth = Of(Earth);
        bool? riding = null;
        Action<bool> ride = value => riding = value;
        CameraController.OnRideActiveChanged += ride;
        try
        {
            // Idle, the view turns round the world centre.
            Assert.InRange(Turn(viewport, 1), 2, 4);

            // A tap on the Earth: the camera turns to it from inside its look, with the particles.
            App.Do(At(earth.position + Vector3.up * 3), "tapped");
            PlayerLoopRunner.RunFor(1);
            Assert.False(riding);
            Assert.True(App.Shown(Camera + "/ToInsideVFX"));
            Assert.InRange(Vector3.Angle(viewport.forward, earth.position - viewport.position), 0, 1);

            // A double tap flies to the Earth until it fills the screen.
            App.Do(At(earth.position + Vector3.up * 3), "tapped");
            App.Do(At(earth.position + Vector3.up * 3), "tapped");
            PlayerLoopRunner.RunFor(1);
            Assert.False(App.Shown(Camera + "/ToInsideVFX"));
            Assert.InRange(Vector3.Distance(viewport.position, earth.position), 10, 30);

            // A followed object takes the view to the follow camera until it is let go.
            var follow = Player.Commands.Find("FollowCamera/followObjectCamera").GetComponent<CinemachineVirtualCamera>();
            ICamFollowable.OnFollowNeedInvoke(earth);
            Assert.True(follow.gameObject.activeSelf);
            Assert.Same(earth, follow.Follow);
            ICamFollowable.OnUnfollowNeedInvoke();
            Assert.False(follow.gameObject.activeSelf);

            // Pivoted on a panel, the camera leaves it when the panel goes.
            // Above the middle of the screen, where the menu is.
            var panel = Panel(viewport.position + viewport.forward * 5 + viewport.up * 1.5f).gameObject;
            App.Do(At(panel.transform.position), "tapped");

            PlayerLoopRunner.RunFor(1);
            Assert.Same(panel, RuntimeData.PivotedObject);
            Assert.InRange(Vector3.Distance(camera.position, panel.transform.position), 2.4f, 2.6f);
            panel.SetActive(false);
            PlayerLoopRunner.RunFor(0.1f);
            Assert.Null(RuntimeData.PivotedObject);
        }
        finally
        {
            CameraController.OnRideActiveChanged -= ride;
        }
    }

    [Fact]
    public void ThePlanetsTurnAndTheEarthsOutlineChangesWhileTheCameraIsInItsTrigger()
    {
        StartOutOfTheSwipingFeed();
        var outline = (Material)typeof(EarthController).GetField("_outlineMaterial", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .GetValue(UniverseManager.Instance.Earth);
        Assert.InRange(Turn(Of(Earth), 1), 1.9f, 2.1f);
        Assert.InRange(Turn(Of("Universe/MoonOrbit"), 1), 0.9f, 1.1f);

        // Flying in (shift and W) to the Earth and past it.
        App.Do("key shift+w 0.3", "released shift+w");
        PlayerLoopRunner.RunFor(1.1f);
        Assert.Equal(new Color(2f, 0.8f, 0.2f, 1f).ToString(), outline.GetColor("_Color").ToString());
        App.Do("key shift+w 1", "released shift+w");
        PlayerLoopRunner.RunFor(1.1f);
        Assert.Equal(new Color(0.2f, 0.6f, 2f, 1f).ToString(), outline.GetColor("_Color").ToString());
    }

    [Fact]
    public void GyroTouchLookSpeedParticlesAndFeedersFollowTheCamera()
    {
        StartOutOfTheSwipingFeed();
        var camera = Of(Camera);
        var particles = Player.Commands.Find(Camera + "/SpeedParticles").GetComponent<ParticleSystem>();

        InputSystem.QueueValue(UnityEngine.InputSystem.Gyroscope.current.angularVelocity, new Vector3(0, 10, 0));
        Assert.InRange(Turn(camera, 0.5f), 1, 10);
        InputSystem.QueueValue(UnityEngine.InputSystem.Gyroscope.current.angularVelocity, Vector3.zero);

        var freeLook = UnityEngine.Object.FindObjectOfType<FreeLookCameraControl>();
        App.Do("press 100 1700", "pressed");
        App.Do("move 130 1690", "moved");
        PlayerLoopRunner.Step();
        Assert.Equal((30f, -10f), (freeLook.GetAxisValue(0), freeLook.GetAxisValue(1)));
        App.Do("release", "released");

        // Flying forward pushes the speed particles' emitter deeper; the feeders take the camera's moves.
        var w = (ButtonControl)InputSystem.FindControl("<Keyboard>/w");
        InputSystem.QueueValue(w, 1f);
        PlayerLoopRunner.RunFor(0.5f);
        Assert.InRange(particles.shape.position.z, 4.01f, 10);
        InputSystem.QueueValue(w, 0f);
        PlayerLoopRunner.RunFor(0.2f);
        Assert.Equal(camera.position, Player.Commands.Find(Camera + "/PositionVFX").GetComponent<VisualEffect>().GetVector3("Position"));
        Assert.NotEqual(Vector3.zero, Player.Commands.Find(Camera + "/DirectionVFX").GetComponent<VisualEffect>().GetVector3("Direction"));
    }

    [Fact]
    public void TheEarthFlickedAgainAfterItsSpinRanDownSpinsAsFarAsTheFirstTime()
    {
        StartOutOfTheSwipingFeed();
        var earth = Of(Earth);
        float Flick()
        {
            var point = UnityEngine.Camera.main.WorldToScreenPoint(earth.position + Vector3.up * 3);
            var (x, y) = (Mathf.RoundToInt(point.x), Mathf.RoundToInt(point.y));
            App.Do($"press {x} {y}", "pressed");
            foreach (var dx in new[] { 80, 160, 240 })
            {
                PlayerLoopRunner.RunFor(0.1f);
                App.Do($"move {x + dx} {y}", "moved");
            }
            App.Do("release", "released");
            return Turn(earth, 3);
        }
        var first = Flick();
        Assert.InRange(first, 20, 360);
        Assert.InRange(Flick(), first * 0.8f, first * 1.2f);
    }
}
