using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Components;
using Newtonsoft.Json.Linq;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

/// <summary>
/// The world feed: the star field, the panels the stars in view turn into, the feed viewer, the
/// swiping mode, the sponsored ads and the world's videos, on ads the server stand-in holds.
/// </summary>
[Collection("Server")]
public class WorldFeedTests
{
    private readonly ServerFixture _server;

    public WorldFeedTests(ServerFixture server)
    {
        _server = server;
        PlayerLoopRunner.Reset();
    }

    /// <summary>
    /// A seller with two active ads: a picture and a video (shot turned by the rotation given).
    /// </summary>
    public static (int picture, int video) MakeAds(ServerFixture server, string seller, int videoRotation = 0) =>
        MakeAds(server, new Data.AuthData { Token = RequestManagerTests.SignUp(server, seller, "password1") }, videoRotation);

    public static (int picture, int video) MakeAds(ServerFixture server, Data.AuthData seller, int videoRotation = 0)
    {
        var token = seller.Token;
        int Post(string file, byte[] bytes, string title, string price, int rotation = 0)
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var form = new MultipartFormDataContent
            {
                { new StringContent("5"), "duration" }, { new StringContent("https://example.com/" + title), "link" },
                { new ByteArrayContent(bytes), "files[]", file }, { new StringContent(title), "titles[]" },
                { new StringContent("About " + title), "descriptions[]" }, { new StringContent(price), "prices[]" }, { new StringContent(rotation.ToString()), "rotations[]" }
            };
            var id = JObject.Parse(client.PostAsync(server.Url + "/api/posts/add", form).Result.Content.ReadAsStringAsync().Result)["id"].Value<int>();
            server.Post($"/admin/posts/{id}/status", ("status", "Active"));
            return id;
        }
        var picture = new Texture2D(400, 600);
        return (Post("bike.png", picture.EncodeToPNG(), "Bike", "120"), Post("lesson.mp4", new byte[64], "Lessons", "35", videoRotation));
    }

    private static EntityManager Entities => World.DefaultGameObjectInjectionWorld.EntityManager;

    private static List<WorldMediaObjectController> Panels() =>
        WorldMediaObjectsPooler.Instance.AllInstances.Where(p => p.gameObject.activeInHierarchy).ToList();

    /// <summary>
    /// Puts the main camera at a distance from a shown star, looking at it.
    /// </summary>
    private static Vector3 LookAtAStar(float distance, Vector3? farFrom)
    {
        var star = Entities.CreateEntityQuery(typeof(Star), typeof(LocalToWorld)).ToEntityArray(Unity.Collections.Allocator.Temp)
            .Where(e => !Entities.HasComponent<Movable>(e)).Select(e => V(Entities.GetComponentData<LocalToWorld>(e).Position))
            .First(p => farFrom == null || Vector3.Distance(p, farFrom.Value) > 4 * distance);
        // The rig the camera states move (the viewport), with the camera at its place in it.
        var camera = Camera.main.transform;
        (camera.localPosition, camera.localRotation) = (Vector3.zero, Quaternion.identity);
        var rig = camera.parent;
        rig.position = star - star.normalized * distance;
        // The star a little above the middle of the screen.
        rig.LookAt(star);
        rig.LookAt(star - rig.up * distance / 4);
        return star;
    }

    private static Vector3 V(float3 f) => new Vector3(f.x, f.y, f.z);

    /// <summary>
    /// The camera looks at a still star from a distance (far from the given place), and the panel
    /// that takes its place.
    /// </summary>
    private static WorldMediaObjectController PanelInPlaceOfAStar(float distance, Vector3? farFrom = null)
    {
        var star = LookAtAStar(distance, farFrom);
        App.RunUntil(() => Panels().Any(p => Vector3.Distance(star, p.transform.position) < 0.01f));
        return Panels().First(p => Vector3.Distance(star, p.transform.position) < 0.01f);
    }

    private static int HiddenStars() => Entities.CreateEntityQuery(typeof(Star), typeof(Disabled)).CalculateEntityCount();

    /// <summary>
    /// The shown stars at the place.
    /// </summary>
    private static int StarsAt(Vector3 place) =>
        Entities.CreateEntityQuery(typeof(Star), typeof(LocalTransform)).ToEntityArray(Unity.Collections.Allocator.Temp)
            .Count(e => Vector3.Distance(V(Entities.GetComponentData<LocalTransform>(e).Position), place) < 0.01f);

    /// <summary>
    /// Signed in, with the sticks on: the stars in view turn into panels (swiping is off).
    /// </summary>
    private void StartWithTheSticksOn(string login)
    {
        App.Start(App.SignedIn(_server, login));
        SticksOn();
    }

    private static void SticksOn()
    {
        App.RunUntil(() => RuntimeData.MyProfileData.id > 0 && Entities.CreateEntityQuery(typeof(Star)).CalculateEntityCount() > 1900);
        Assert.True(RuntimeData.IsMediasSwapingAnimationActive);
        App.Click("Canvas/Sticks/_head/_sticksEnablerButton");
        App.RunUntil(() => !RuntimeData.IsMediasSwapingAnimationActive);
        // A key ends the camera's idle spin round the centre.
        App.Do("key w 0.1", "released w");
    }

    /// <summary>
    /// The panel shows its ad's first media: the picture downloaded, or the video set.
    /// </summary>
    private static void AssertShowsItsAd(WorldMediaObjectController panel)
    {
        App.RunUntil(() => panel.AdAndOwnerData != null);
        var media = panel.AdAndOwnerData.adAlbomData.medias[0];
        App.RunUntil(() => Player.Commands.Show("World/MediasSwaper/Medias").Contains(media is IImage ? "[picture " : "[video " + media.path));
    }

    [Fact]
    public void StarsInViewBecomePanelsWithTheFeedAdsAndFarPanelsBecomeStarsAgain()
    {
        MakeAds(_server, "stars@example.com");
        StartWithTheSticksOn("astronomer@example.com");
        Assert.Contains("[entities] stars: 2000 (", Player.Commands.Show());
        // Cards left from the swiping become stars where they are once far: each panel in the
        // world stands for one hidden star.
        var hidden = HiddenStars() - Panels().Count;

        var first = PanelInPlaceOfAStar(100);
        var firstStar = first.transform.position;
        AssertShowsItsAd(first);
        App.RunUntil(() => hidden + Panels().Count == HiddenStars());

        // Looking at another star far from the first, the first panel goes back to the pool and
        // its star comes back; another panel takes the new star's place.
        var second = PanelInPlaceOfAStar(100, firstStar);
        AssertShowsItsAd(second);
        App.RunUntil(() => !first.gameObject.activeSelf && StarsAt(firstStar) == 1);
        App.RunUntil(() => hidden + Panels().Count == HiddenStars());
    }

    [Fact]
    public void APanelInViewCountsAViewOfTheAdButNotOfMyOwn()
    {
        var seller = App.SignedIn(_server, "viewed@example.com");
        var (_, video) = MakeAds(_server, seller.AuthData);
        // The swiping cards are panels too: the newest ad drifts into view first.
        App.Start(firstRunInProcess: true);
        App.RunUntil(() => Panels().Any(p => p.AdAndOwnerData?.adAlbomData.id == video && p.GetComponent<Renderer>().isVisible));
        App.RunUntil(() => _server.Logged($"[view] ad {video} by guest").Count == 1);

        // Signed in as its owner, the same ad in view sends no view.
        App.Start(seller);
        App.RunUntil(() => RuntimeData.MyProfileData.id > 0);
        App.RunUntil(() => Panels().Any(p => p.AdAndOwnerData?.adAlbomData.id == video && p.GetComponent<Renderer>().isVisible));
        PlayerLoopRunner.RunFor(1);
        Assert.Empty(_server.Logged($"[view] ad {video} by user"));
    }

    [Fact]
    public void AfterLogoutFarPanelsStillGoBackToThePoolAsStars()
    {
        MakeAds(_server, "logout-seller@example.com");
        App.Start(App.SignedIn(_server, "leaving@example.com"));
        App.RunUntil(() => RuntimeData.MyProfileData.id > 0);
        AppManager.Instance.LogOut();
        App.RunUntil(() => App.Shown(App.Auth + "_loginer"));
        App.Type(App.Auth + "_loginer/_usernameInput", "leaving@example.com");
        App.Type(App.Auth + "_loginer/_passwordInput", "password1");
        App.Click(App.Auth + "_loginer/_loginButton");
        SticksOn();

        var panel = PanelInPlaceOfAStar(100);
        var star = panel.transform.position;
        Camera.main.transform.position = Vector3.zero;
        App.RunUntil(() => !panel.gameObject.activeSelf);
        App.RunUntil(() => StarsAt(star) == 1);
        Assert.Equal(WorldMediaObjectsPooler.Instance.AllInstances.Count, Enumerable.Range(0, 40).Count(_ => WorldMediaObjectsPooler.Instance.Get() != null));
    }

    [Fact]
    public void MovableStarsDriftAndStarsGatherOnASphereWhileTheAlignmentIsActive()
    {
        App.Start(firstRunInProcess: true);
        App.RunUntil(() => Entities.CreateEntityQuery(typeof(Star)).CalculateEntityCount() > 1900);
        var movable = Entities.CreateEntityQuery(typeof(Star), typeof(Movable), typeof(LocalToWorld)).ToEntityArray(Unity.Collections.Allocator.Temp).ToArray();
        Vector3 At(Entity e) => V(Entities.GetComponentData<LocalToWorld>(e).Position);
        var before = movable.Select(At).ToArray();
        PlayerLoopRunner.RunFor(1);
        Assert.Contains(movable.Select((e, i) => Vector3.Distance(At(e), before[i])), moved => moved > 0.01f);
        // Each heads its own way: no two of them picked the same direction.
        var ways = movable.Select(e => Entities.GetComponentData<Movable>(e)).Where(m => math.length(m.destination - m.defaultPos) > 0.01f)
            .Select(m => math.normalize(m.destination - m.defaultPos)).Select(d => $"{d.x:F3} {d.y:F3} {d.z:F3}").ToList();
        Assert.NotEmpty(ways);
        Assert.Equal(ways.Count, ways.Distinct().Count());

        int OnTheSphere() => Entities.CreateEntityQuery(typeof(Star), typeof(LocalTransform)).ToEntityArray(Unity.Collections.Allocator.Temp)
            .Count(e => Mathf.Abs(V(Entities.GetComponentData<LocalTransform>(e).Position).magnitude - 50) < 0.01f);
        Assert.Equal(0, OnTheSphere());
        var still = Entities.CreateEntityQuery(typeof(Star), typeof(LocalTransform)).ToEntityArray(Unity.Collections.Allocator.Temp)
            .Where(e => !Entities.HasComponent<Movable>(e)).ToArray();
        float[] Sizes() => still.Select(e => Entities.GetComponentData<LocalTransform>(e).Scale).ToArray();
        var sizes = Sizes();

        // Nothing in the program switches it on: the test does, as WorldManager's holder would.
        WorldManager.Instance.starsAlignmentData = new StarsAlignmentData { isActive = true, alignmentType = StarsAlignmentData.AlignmentType.Sphere, radius = 50, count = 10 };
        PlayerLoopRunner.RunFor(0.1f);
        Assert.Equal(10, OnTheSphere());
        WorldManager.Instance.starsAlignmentData.isActive = false;
        PlayerLoopRunner.RunFor(0.1f);
        Assert.Equal(0, OnTheSphere());
        // Back in their places, at their own sizes.
        Assert.Equal(sizes, Sizes());
    }

    [Fact]
    public void SponsoredAdsFloatAroundTheCentre()
    {
        var (picture, video) = MakeAds(_server, "sponsor@example.com");
        App.Start(firstRunInProcess: true);
        var ads = Object.FindObjectOfType<WorldSingleAdsManager>();
        WorldSingleMediaObjectController[] Shown() => ads.GetComponentsInChildren<WorldSingleMediaObjectController>();
        App.RunUntil(() => Shown().Length >= 2 && Shown().All(p => p.transform.localScale == new Vector3(10, 10, 10)));
        Assert.All(Shown(), p => Assert.InRange(p.transform.position.magnitude, 60, 120));
        Assert.Equal(new[] { video, picture }, Shown().Select(p => p.AdAndOwnerData.adAlbomData.id).OrderByDescending(id => id).Take(2));
        App.RunUntil(() => Player.Commands.Show("World/SingleAds").Contains("[picture 400x600]"));
    }

    /// <summary>
    /// A tap on the middle of the panel on the screen.
    /// </summary>
    private static void Tap(Component panel)
    {
        var point = Camera.main.WorldToScreenPoint(panel.transform.position);
        App.Do($"tap {Mathf.RoundToInt(point.x)} {Mathf.RoundToInt(point.y)}", "tapped");
    }

    private const string Viewer = "Canvas/AdsFeedViewer(Clone)/_adFeedViewer/";

    [Fact]
    public void ATappedCardOpensTheFeedViewerWithItsAdAndBackClosesIt()
    {
        var (_, video) = MakeAds(_server, "tapped@example.com");
        App.Start(firstRunInProcess: true);
        App.RunUntil(() => Panels().Any(p => p.AdAndOwnerData?.adAlbomData.id == video && p.GetComponent<Renderer>().isVisible));
        var card = Panels().First(p => p.AdAndOwnerData?.adAlbomData.id == video);

        Tap(card);
        App.RunUntil(() => App.Shown(Viewer));
        Assert.False(App.Shown(App.Menu));
        var ad = Viewer + "_otherAdAlbomViewerView/_otherAdAlbomViewer/";
        Assert.Equal("Lessons", App.Text(ad + "_title"));
        Assert.Equal("About Lessons", App.Text(ad + "_descriptionView/_description"));
        Assert.Equal("$ 35", App.Text(ad + "_priceObject/_price"));
        Assert.Equal("https://example.com/Lessons", App.Text(ad + "_linkObject/_link"));
        Assert.Equal("tapped", App.Text(Viewer + "_profileShortDataViewer/_name"));
        App.RunUntil(() => Player.Commands.Show(ad + "_mediasParent").Contains("[video "));
        Assert.Empty(App.Exceptions);

        App.Click(ad + "_backButton");
        App.RunUntil(() => Player.Commands.Find("Canvas/AdsFeedViewer(Clone)") == null);
        Assert.True(App.Shown(App.Menu));
    }

    [Fact]
    public void TheOwnersCardInTheFeedViewerOpensTheirProfile()
    {
        var (_, video) = MakeAds(_server, "owner@example.com");
        App.Start(App.SignedIn(_server, "curious@example.com"));
        App.RunUntil(() => Panels().Any(p => p.AdAndOwnerData?.adAlbomData.id == video && p.GetComponent<Renderer>().isVisible));
        Tap(Panels().First(p => p.AdAndOwnerData?.adAlbomData.id == video));
        App.RunUntil(() => App.Shown(Viewer));

        App.Click(Viewer + "_profileShortDataViewer/_button");
        App.RunUntil(() => App.Shown("Canvas/OtherProfile(Clone)/_firstView/_parentView/_name"));
        App.RunUntil(() => App.Text("Canvas/OtherProfile(Clone)/_firstView/_parentView/_name/Text") == "owner");
    }

    [Fact]
    public void APivotedPanelShowsItsDetailsAndASecondTapOpensIt()
    {
        MakeAds(_server, "pivoted@example.com");
        StartWithTheSticksOn("visitor@example.com");
        var panel = PanelInPlaceOfAStar(20);
        App.RunUntil(() => panel.AdAndOwnerData != null);
        var media = (Data.AdMediaData)panel.AdAndOwnerData.adAlbomData.medias[0];

        Tap(panel);
        var canvas = Object.FindObjectOfType<WorldMediaCanvasController>(true);
        App.RunUntil(() => canvas.gameObject.activeInHierarchy && canvas.transform.parent == panel.transform);
        var details = string.Join("\n", canvas.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.name + " \"" + t.text + "\""));
        Assert.Contains($"_frontTitle \"{media.title}\"", details);
        Assert.Contains($"_backDescription \"{media.description}\"", details);
        Assert.Contains($"_frontPrice \"{media.price}\"", details);
        Assert.Contains($"_frontLink \"{panel.AdAndOwnerData.adAlbomData.link}\"", details);

        Tap(panel);
        App.RunUntil(() => App.Shown(Viewer));
        Assert.Equal(media.title, App.Text(Viewer + "_otherAdAlbomViewerView/_otherAdAlbomViewer/_title"));
    }

    [Fact]
    public void SwipingCardsDriftAHoldFreezesThemAndADragSteersThem()
    {
        MakeAds(_server, "swiped@example.com");
        App.Start(firstRunInProcess: true);
        Assert.True(RuntimeData.IsMediasSwapingAnimationActive);
        var hidden = HiddenStars();
        App.RunUntil(() => Panels().Count(p => p.GetComponent<Renderer>().isVisible) >= 2);
        // Each time the card nearest the middle of the screen, far from the edges where cards go and come.
        WorldMediaObjectController card = null;
        void Central() => card = Panels().Where(p => p.GetComponent<Renderer>().isVisible)
            .OrderBy(p => Vector2.Distance(Camera.main.WorldToScreenPoint(p.transform.position), new Vector2(540, 960))).First();
        Vector3 OnScreen() => Camera.main.WorldToScreenPoint(card.transform.position);
        Central();

        // They drift right and down by default; the stars in view stay stars meanwhile.
        var start = OnScreen();
        PlayerLoopRunner.RunFor(0.5f);
        Assert.True(OnScreen().x > start.x && OnScreen().y < start.y);
        Assert.Equal(hidden, HiddenStars());

        // Held, they stop.
        App.Do("press 200 1700", "pressed");
        PlayerLoopRunner.RunFor(1.2f);
        // (The cards ride along with the camera's idle spin.)
        Vector3 Seen() => Camera.main.transform.InverseTransformPoint(card.transform.position);
        Central();
        var held = Seen();
        PlayerLoopRunner.RunFor(0.5f);
        Assert.InRange(Vector3.Distance(held, Seen()), 0, 0.01f);

        // A drag to the left sends them left.
        App.Do("move 100 1700", "moved");
        PlayerLoopRunner.RunFor(0.1f);
        App.Do("release", "released");
        Central();
        start = OnScreen();
        PlayerLoopRunner.RunFor(0.3f);
        Assert.True(OnScreen().x < start.x - 1);
        Assert.InRange(OnScreen().y, start.y - 1, start.y + 1);
    }

    /// <summary>
    /// Signed in with the sticks on, the panel in place of a star that shows a video ad.
    /// </summary>
    private static WorldMediaObjectController VideoPanel(float distance)
    {
        for (Vector3? last = null; ;)
        {
            var panel = PanelInPlaceOfAStar(distance, last);
            App.RunUntil(() => panel.AdAndOwnerData != null);
            if (panel.AdAndOwnerData.adAlbomData.medias[0] is IVideo)
                return panel;
            last = panel.transform.position;
        }
    }

    [Fact]
    public void WorldAndPageVideosPauseAndPlayByPage()
    {
        MakeAds(_server, "playing@example.com");
        StartWithTheSticksOn("watcher@example.com");
        var panel = VideoPanel(20);
        var world = panel.GetComponentInChildren<VideoPlayer>();
        // Prepared: its cacher has registered it with the world's videos.
        App.RunUntil(() => world.isPrepared && world.isPlaying);

        // My profile's page pauses the world's video, which stays in view; back on the world, it plays.
        App.Click(App.Menu + "_myProfileButton");
        App.RunUntil(() => App.Shown(MyProfileTests.First) && world.isPaused);
        Assert.True(panel.GetComponent<Renderer>().isVisible);
        App.Click(MyProfileTests.First + "_backButton");
        App.RunUntil(() => App.Shown(App.Menu) && world.isPlaying);

        // The feed viewer's page plays its video; back on the world, it pauses while the viewer
        // collapses.
        Tap(panel);
        PlayerLoopRunner.RunFor(0.5f);
        Tap(panel);
        App.RunUntil(() => App.Shown(Viewer));
        var feed = Player.Commands.Find(Viewer + "_otherAdAlbomViewerView/_otherAdAlbomViewer/_mediasParent").GetComponentInChildren<VideoPlayer>();
        App.RunUntil(() => feed.isPrepared && feed.isPlaying);
        App.Click(Viewer + "_otherAdAlbomViewerView/_otherAdAlbomViewer/_backButton");
        Assert.True(feed.isPaused && feed.isActiveAndEnabled);
    }

    [Fact]
    public void TheWorldsSoundComesOnWhenAPageHidesTheMenu()
    {
        MakeAds(_server, "loud@example.com");
        App.Start(App.SignedIn(_server, "listener@example.com"));
        App.RunUntil(() => RuntimeData.MyProfileData.id > 0);
        var sounds = WorldMediaObjectsPooler.Instance.AllInstances.Select(p => p.GetComponentInChildren<AudioSource>(true)).ToList();
        Assert.All(sounds, s => Assert.True(s.mute));
        App.Click(App.Menu + "_myProfileButton");
        App.RunUntil(() => App.Shown(MyProfileTests.First));
        Assert.All(sounds, s => Assert.False(s.mute));
    }

    [Fact]
    public void AnExpiredSponsoredAdShrinksBackToThePool()
    {
        MakeAds(_server, "lasting@example.com");
        var (_, expiring) = MakeAds(_server, "expiring@example.com");
        // Its owner is told it runs a minute more.
        _server.Post($"/admin/posts/{expiring}/status", ("status", "Active"), ("minutes", "1"));
        App.Start(firstRunInProcess: true);
        var ads = Object.FindObjectOfType<WorldSingleAdsManager>();
        WorldSingleMediaObjectController Expiring() =>
            ads.GetComponentsInChildren<WorldSingleMediaObjectController>().FirstOrDefault(p => p.AdAndOwnerData?.adAlbomData.id == expiring);
        App.RunUntil(() => Expiring()?.transform.localScale == new Vector3(10, 10, 10));
        var panel = Expiring();

        // Once its minute is over on the server, a cycle of the sponsored ads later no panel shows
        // it: its panel shrank back to the pool and the refill took it for another ad.
        System.Threading.Thread.Sleep(60000);
        var (step, sleep) = (PlayerLoopRunner.FixedStep, PlayerLoopRunner.FixedStepSleepMs);
        (PlayerLoopRunner.FixedStep, PlayerLoopRunner.FixedStepSleepMs) = (Time.maximumDeltaTime, 0);
        PlayerLoopRunner.RunFor(61);
        (PlayerLoopRunner.FixedStep, PlayerLoopRunner.FixedStepSleepMs) = (step, sleep);
        App.RunUntil(() => Expiring() == null && panel.AdAndOwnerData != null);
        Assert.NotEqual(expiring, panel.AdAndOwnerData.adAlbomData.id);
    }

    [Fact]
    public void ARefillWithEveryPanelInUseLeavesEachPanelOnceInThePool()
    {
        foreach (var seller in new[] { "many1@example.com", "many2@example.com", "many3@example.com" })
            MakeAds(_server, seller);
        App.Start(firstRunInProcess: true);
        var ads = Object.FindObjectOfType<WorldSingleAdsManager>();
        string Ids() => string.Join(",", ads.GetComponentsInChildren<WorldSingleMediaObjectController>().Select(p => p.AdAndOwnerData?.adAlbomData.id));
        App.RunUntil(() => ads.GetComponentsInChildren<WorldSingleMediaObjectController>().Count(p => p.AdAndOwnerData != null) == 3);
        var first = Ids();

        // A cycle later the server has more ads than the three panels: the refill takes panels in use.
        var (step, sleep) = (PlayerLoopRunner.FixedStep, PlayerLoopRunner.FixedStepSleepMs);
        (PlayerLoopRunner.FixedStep, PlayerLoopRunner.FixedStepSleepMs) = (Time.maximumDeltaTime, 0);
        PlayerLoopRunner.RunFor(61);
        (PlayerLoopRunner.FixedStep, PlayerLoopRunner.FixedStepSleepMs) = (step, sleep);
        App.RunUntil(() => Ids() != first);
        Assert.Equal(3, ads.Medias.Cast<object>().Count());
    }

    [Fact]
    public void APanelsBodySlidesTowardTheCameraComingIntoItAndAFastSpinGrowsItsDrop()
    {
        MakeAds(_server, "spun@example.com");
        StartWithTheSticksOn("spinner@example.com");
        var panel = PanelInPlaceOfAStar(20);
        var (body, drop) = (panel.transform.Find("_mediaObject"), panel.transform.Find("_drop"));
        var camera = Camera.main.transform;
        var away = camera.position;

        camera.position = panel.transform.position - panel.transform.forward * 0.8f;
        App.RunUntil(() => Mathf.Abs(body.localPosition.z) > 0.249f);
        camera.position = away;

        // A press on the panel and a quick fling: the body slides back and the drop grows.
        var point = Camera.main.WorldToScreenPoint(panel.transform.position);
        var (x, y) = (Mathf.RoundToInt(point.x), Mathf.RoundToInt(point.y));
        App.Do($"press {x} {y}", "pressed");
        PlayerLoopRunner.RunFor(0.1f);
        App.Do($"move {x + 100} {y}", "moved");
        PlayerLoopRunner.RunFor(0.1f);
        App.Do($"move {x + 400} {y}", "moved");
        App.Do("release", "released");
        App.RunUntil(() => drop.gameObject.activeSelf && drop.localScale == Vector3.one && body.localPosition == Vector3.zero);
    }

    [Fact]
    public void ATapOnTheWorldLabelBuildsAPanelWithAFeedAdThereAndTheLabelShrinks()
    {
        MakeAds(_server, "labelled@example.com");
        StartWithTheSticksOn("reader@example.com");
        var label = Player.Commands.Find("World/WorldText").transform;
        Camera.main.transform.position = label.position - Vector3.forward * 20;
        // The label above the menu's buttons in the middle of the screen.
        Camera.main.transform.LookAt(label.position - Vector3.up * 5);
        PlayerLoopRunner.RunFor(0.2f);

        Tap(label);
        App.RunUntil(() => Panels().Any(p => Vector3.Distance(p.transform.position, label.position) < 0.01f && p.AdAndOwnerData != null));
        App.RunUntil(() => label.localScale == Vector3.zero);
    }

    [Fact]
    public void AVideoShotUpsideDownIsTurnedUprightOnItsPanel()
    {
        var (_, video) = MakeAds(_server, "upside@example.com", 180);
        App.Start(firstRunInProcess: true);
        bool Shown(WorldMediaObjectController p) => p.AdAndOwnerData?.adAlbomData.id == video && p.GetComponentInChildren<VideoPlayer>().isPrepared;
        App.RunUntil(() => Panels().Any(Shown));
        Assert.Equal(-180, Panels().First(Shown).BaseMat.GetFloat("_Rotation"));
    }
}
