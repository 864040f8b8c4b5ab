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
    /// A seller with two active ads: a picture and a video.
    /// </summary>
    public static (int picture, int video) MakeAds(ServerFixture server, string seller) =>
        MakeAds(server, new Data.AuthData { Token = RequestManagerTests.SignUp(server, seller, "password1") });

    public static (int picture, int video) MakeAds(ServerFixture server, Data.AuthData seller)
    {
        var token = seller.Token;
        int Post(string file, byte[] bytes, string title, string price)
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var form = new MultipartFormDataContent
            {
                { new StringContent("5"), "duration" }, { new StringContent("https://example.com/" + title), "link" },
                { new ByteArrayContent(bytes), "files[]", file }, { new StringContent(title), "titles[]" },
                { new StringContent("About " + title), "descriptions[]" }, { new StringContent(price), "prices[]" }, { new StringContent("0"), "rotations[]" }
            };
            var id = JObject.Parse(client.PostAsync(server.Url + "/api/posts/add", form).Result.Content.ReadAsStringAsync().Result)["id"].Value<int>();
            server.Post($"/admin/posts/{id}/status", ("status", "Active"));
            return id;
        }
        var picture = new Texture2D(400, 600);
        return (Post("bike.png", picture.EncodeToPNG(), "Bike", "120"), Post("lesson.mp4", new byte[64], "Lessons", "35"));
    }

    private static EntityManager Entities => World.DefaultGameObjectInjectionWorld.EntityManager;

    private static List<WorldMediaObjectController> Panels() =>
        WorldMediaObjectsPooler.Instance.AllInstances.Where(p => p.gameObject.activeInHierarchy).ToList();

    /// <summary>
    /// Puts the main camera at a distance from a shown star, looking at it.
    /// </summary>
    private static Vector3 LookAtAStar(float distance, int skip)
    {
        var star = Entities.CreateEntityQuery(typeof(Star), typeof(LocalToWorld)).ToEntityArray(Unity.Collections.Allocator.Temp)
            .Where(e => !Entities.HasComponent<Movable>(e)).Select(e => V(Entities.GetComponentData<LocalToWorld>(e).Position)).Skip(skip).First();
        var camera = Camera.main.transform;
        camera.position = star - star.normalized * distance;
        camera.LookAt(star);
        return star;
    }

    private static Vector3 V(float3 f) => new Vector3(f.x, f.y, f.z);

    /// <summary>
    /// The camera looks at a still star from a distance, and the panel that takes its place.
    /// </summary>
    private static WorldMediaObjectController PanelInPlaceOfAStar(float distance, int skip = 0)
    {
        var star = LookAtAStar(distance, skip);
        App.RunUntil(() => Panels().Any(p => Vector3.Distance(star, p.transform.position) < 0.01f));
        return Panels().First(p => Vector3.Distance(star, p.transform.position) < 0.01f);
    }

    private static int HiddenStars() => Entities.CreateEntityQuery(typeof(Star), typeof(Disabled)).CalculateEntityCount();

    [Fact]
    public void StarsInViewBecomePanelsWithTheFeedAdsAndFarPanelsBecomeStarsAgain()
    {
        var (picture, video) = MakeAds(_server, "stars@example.com");
        App.Start(firstRunInProcess: true);
        App.RunUntil(() => HiddenStars() == 30 && Entities.CreateEntityQuery(typeof(Star)).CalculateEntityCount() > 1900);
        Assert.Contains("[entities] stars: 2000 (30 hidden", Player.Commands.Show());

        // The newest ad comes first in the feed: the video.
        var first = PanelInPlaceOfAStar(100);
        var firstStar = first.transform.position;
        App.RunUntil(() => Player.Commands.Show("World/MediasSwaper/Medias").Contains(".mp4, playing]"));
        Assert.Equal(video, first.AdAndOwnerData.adAlbomData.id);
        App.RunUntil(() => HiddenStars() == 31);

        // Looking at another star far from the first, the first panel goes back to the pool and
        // its star comes back; the new panel shows the picture.
        var second = PanelInPlaceOfAStar(100, 500);
        App.RunUntil(() => Player.Commands.Show("World/MediasSwaper/Medias").Contains("[picture 400x600]"));
        Assert.Equal(picture, second.AdAndOwnerData.adAlbomData.id);
        Assert.False(first.gameObject.activeSelf);
        App.RunUntil(() => HiddenStars() == 31);
        Assert.Contains(Entities.CreateEntityQuery(typeof(Star), typeof(LocalTransform)).ToEntityArray(Unity.Collections.Allocator.Temp),
            e => Vector3.Distance(V(Entities.GetComponentData<LocalTransform>(e).Position), firstStar) < 0.01f);
    }

    [Fact]
    public void APanelInViewCountsAViewOfTheAdButNotOfMyOwn()
    {
        var seller = App.SignedIn(_server, "viewed@example.com");
        var (_, video) = MakeAds(_server, seller.AuthData);
        App.Start(firstRunInProcess: true);
        App.RunUntil(() => Entities.CreateEntityQuery(typeof(Star)).CalculateEntityCount() > 1900);
        var seen = PanelInPlaceOfAStar(100);
        App.RunUntil(() => seen.AdAndOwnerData != null);
        Assert.Equal(video, seen.AdAndOwnerData.adAlbomData.id);
        App.RunUntil(() => _server.Logged($"[view] ad {video} by guest").Count == 1);

        // Signed in as its owner, the same ad in view sends no view.
        App.Start(seller);
        App.RunUntil(() => RuntimeData.MyProfileData.id > 0 && Entities.CreateEntityQuery(typeof(Star)).CalculateEntityCount() > 1900);
        var panel = PanelInPlaceOfAStar(100);
        App.RunUntil(() => panel.AdAndOwnerData != null && panel.GetComponent<Renderer>().isVisible);
        Assert.Equal(video, panel.AdAndOwnerData.adAlbomData.id);
        PlayerLoopRunner.RunFor(1);
        Assert.Empty(_server.Logged($"[view] ad {video} by user"));
    }
}
