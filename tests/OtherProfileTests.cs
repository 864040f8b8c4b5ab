/*
 * Checks another user's profile page end to end against the test server, starting the app the way
 * a user would. Seller creates an account with two personal albums and two ads through the app's
 * own requests, and activates each ad with the admin endpoint. Seller leaves
 * RuntimeData.MyProfileData set to that account, so each test then starts the app as a different
 * viewer and waits for the viewer's name before opening the seller's page. The UI is reached by
 * scene paths built from the constants, and view counts are read straight from the server with the
 * seller's token.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Data;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Another user's profile and the menu of their ads, from the program's start.
/// </summary>
[Collection("Server")]
public class OtherProfileTests
{
    /// <summary>
    /// Paths join by plain concatenation, so each prefix ends in a slash and a child name can be
    /// appended directly; "(Clone)" is the name Unity gives an instantiated prefab.
    /// </summary>
    private const string Page = "Canvas/OtherProfile(Clone)/";
    private const string First = Page + "_firstView/";
    private const string AdViewer = Page + "_otherAdAlbomViewerView/_otherAdAlbomViewer/";
    private const string Menu = AdViewer + "_menu/";
    /// <summary>
    /// The toast lives under PopUps rather than Canvas, so the same path finds it whichever page
    /// raised it.
    /// </summary>
    private const string Toast = "PopUps/Toast(Clone)/_background/_description";

    private readonly ServerFixture _server;

    public OtherProfileTests(ServerFixture server)
    {
        _server = server;
        // xUnit builds a new instance for each test, so the frame loop is reset before every Fact.
        PlayerLoopRunner.Reset();
    }

    /// <summary>
    /// A user with two personal albums and two active ads, made through the app's own requests.
    /// </summary>
    private (ProfileShortData user, string token, List<int> ads) Seller(string login)
    {
        // The token comes from the verify step, and it goes into RuntimeData before the app's own
        // post requests below.
        var token = RequestManagerTests.SignUp(_server, login, "password1");
        RuntimeData.MyProfileData = new MyProfileData { AuthData = new AuthData { Username = login, Token = token } };
        var ads = new List<int>();
        // Each round makes one personal album and one ad, in this order, so ads[0] is the beach ad
        // and ads[1] is the garden ad.
        foreach (var title in new[] { "beach", "garden" })
        {
            var album = new MyPersonalAlbomData { medias = new List<MediaData> { new PersonalImageData(title + ".png", title, "photos", new Texture2D(4, 6)) } };
            RequestManagerTests.Call<MyPersonalAlbomData>((ok, err) => RequestManager.PostPersonalAlbom(album, ok, err));
            var ad = new MyAdAlbomData { link = "http://shop/" + title, duration = 3, medias = new List<MediaData> { new AdImageData(title + ".jpg", title + " bike", "red", 10, new Texture2D(6, 4)) } };
            // When the post fails, Call leaves result at its default, so reading id throws and the
            // test stops here.
            ads.Add(RequestManagerTests.Call<MyAdAlbomData>((ok, err) => RequestManager.PostAdAlbom(ad, ok, err)).result.id);
            // A new ad starts in review. This admin call makes it Active so that viewers can see
            // it.
            _server.Post($"/admin/posts/{ads.Last()}/status", ("status", "Active"));
        }
        var me = RequestManagerTests.Call<MyProfileData>(RequestManager.GetMyProfileData).result;
        // Only the id and the name are kept, since they are all that OpenProfile is given here.
        return (new ProfileShortData { id = me.id, name = me.name }, token, ads);
    }

    /// <summary>
    /// The views the server counted on the user's albums and ads, in the order they were made.
    /// </summary>
    private string Views(string token)
    {
        // The count is read outside the app with the seller's token, because by now RuntimeData
        // holds the viewer.
        using var client = new HttpClient();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        var me = JObject.Parse(client.GetStringAsync(_server.Url + "/api/users/profile/me").Result);
        // Album counts come first, then ad counts. With two of each, "0 1 4 5" means the garden
        // album was viewed once, and field 3 (here 5) is the garden ad's count.
        return string.Join(" ", me["personalAlboms"].Concat(me["advertisements"]).Select(a => a["views"]));
    }

    /// <summary>
    /// Opens the user's profile as an owner card or a blocked user's row does, and waits for it.
    /// </summary>
    private static void Open(ProfileShortData user)
    {
        // The wait needs an AdCard, so it only finishes for a user with at least one ad;
        // OpenNewUser waits on the name instead.
        AppManager.Instance.OpenProfile(user, null);
        App.RunUntil(() => App.Shown(First + "_adsViewsController/_content/AdCard(Clone)"));
    }

    private static void OpenFirstAdMenu()
    {
        // The first card is the newest ad, so the menu opened here belongs to ads[1]. The half
        // second lets the viewer open before its menu button is clicked.
        App.Click(First + "_adsViewsController/_content/AdCard(Clone)");
        PlayerLoopRunner.RunFor(0.5f);
        App.Click(Menu + "_menuBtn");
    }

    /// <summary>
    /// Made after App.Start, so it returns the viewer's profile, with their saved ads and blocked
    /// users.
    /// </summary>
    private MyProfileData ServerProfile() => RequestManagerTests.Call<MyProfileData>(RequestManager.GetMyProfileData).result;

    [Fact]
    public void AnotherUsersProfileShowsTheirAlbumsAndAdsAndCountsTheirViews()
    {
        var (bob, token, _) = Seller("bob@profile.example");
        App.Start(App.SignedIn(_server, "ann@profile.example"));
        // Waiting for the viewer's name also means Seller's profile is no longer in RuntimeData
        // when the page opens.
        App.RunUntil(() => RuntimeData.MyProfileData.name == "ann");

        Open(bob);
        Assert.Equal("bob", App.Text(First + "_parentView/_name/Text"));
        // The main menu is hidden while another user's page is open.
        Assert.False(App.Shown(App.Menu));
        var adCards = Player.Commands.Find(First + "_adsViewsController/_content").transform;
        Assert.Equal(2, adCards.childCount);
        // Each new card goes first: the last ad shows on top.
        Assert.Equal("garden bike", App.Text(First + "_adsViewsController/_content/AdCard(Clone)/_uiItemsView/_title"));

        // Switches from the ads to the albums, which take a second to load.
        App.Click(First + "_topViewButton");
        PlayerLoopRunner.RunFor(1);
        Assert.Equal(2, Player.Commands.Find(First + "_mediasView/_albomsView/_content").transform.childCount);
        // The first album card is the newest, garden, which the title check confirms.
        App.Click(First + "_mediasView/_albomsView/_content/AlbumCard(Clone)");
        PlayerLoopRunner.RunFor(0.5f);
        Assert.False(App.Shown(Page + "_firstView"));
        Assert.Equal("garden", App.Text(Page + "_albomViewerView/_albomViewer/_title"));
        // The world's panels count views of the ads in sight too, so the ads' counts are compared, not fixed.
        App.RunUntil(() => Views(token).StartsWith("0 1 "));
        // Keeps the garden ad's current count as a baseline, since the world's panels may also
        // raise it.
        var adViews = Views(token).Split(' ')[3];
        App.Click(Page + "_albomViewerView/_albomViewer/_backButton");
        Assert.True(App.Shown(Page + "_firstView"));

        App.Click(First + "_adsViewsController/_content/AdCard(Clone)");
        PlayerLoopRunner.RunFor(0.5f);
        Assert.Equal("garden bike", App.Text(AdViewer + "_title"));
        Assert.Equal("http://shop/garden", App.Text(AdViewer + "_linkObject/_link"));
        // Opening the ad must raise its count above the baseline, while the album counts stay at 0
        // and 1.
        App.RunUntil(() => Views(token).StartsWith("0 1 ") && int.Parse(Views(token).Split(' ')[3]) > int.Parse(adViews));
        App.Click(AdViewer + "_backButton");

        App.Click(First + "_backButton");
        PlayerLoopRunner.RunFor(1);
        // Going back destroys the page, sets the current user id back to 0 and shows the main menu
        // again.
        Assert.Null(Player.Commands.Find("Canvas/OtherProfile(Clone)"));
        Assert.Equal(0, RuntimeData.CurrentUserId);
        Assert.True(App.Shown(App.Menu));
    }

    [Fact]
    public void TheMenuButtonWithNoUserChosenShowsTheErrorAndCancelClosesThePage()
    {
        // No user has been opened through OpenProfile before the menu's button is clicked.
        App.Start(App.SignedIn(_server, "cid@profile.example"));

        App.Click(App.Menu + "_otherProfileButton");
        App.RunUntil(() => App.Shown("PopUps/PopUp"));
        // The server's code and message are shown in the pop-up, and cancelling it leaves no page
        // behind.
        Assert.Equal("Error 404:\nError to get user data", App.Text(App.PopUp + "_description"));
        App.Click(App.PopUp + "_cancelButton");
        PlayerLoopRunner.RunFor(1);
        Assert.Null(Player.Commands.Find("Canvas/OtherProfile(Clone)"));
        Assert.True(App.Shown(App.Menu));
    }

    [Fact]
    public void SavingAnAdNeedsASignInThenPutsItInMySavedAds()
    {
        var (eve, _, ads) = Seller("eve@profile.example");
        App.Start();
        // With no profile given, the app starts at the login view, and the skip button continues
        // as a guest.
        App.RunUntil(() => App.Shown(App.Auth + "_loginer"));
        App.Click(App.Auth + "_loginer/_skipAuthenticationButton1");
        Open(eve);
        OpenFirstAdMenu();
        // A guest gets this message in place of the ad's menu.
        Assert.Equal("You must be logged in to open menu", App.Text(App.PopUp + "_description"));
        Assert.False(App.Shown(Menu + "_menuView"));

        // The app is started again in the same test, now signed in as another viewer.
        App.Start(App.SignedIn(_server, "fay@profile.example"));
        App.RunUntil(() => RuntimeData.MyProfileData.name == "fay");
        Open(eve);
        OpenFirstAdMenu();
        App.Click(Menu + "_menuView/_saveBtn");
        App.RunUntil(() => App.Shown(Toast));
        // The save button turns into the unsave button once the toast appears.
        Assert.Equal("Saved", App.Text(Toast));
        Assert.True(App.Shown(Menu + "_menuView/_unsaveBtn"));
        // Saved ads are keyed by ad id on the server. Only the garden ad, the top card, is saved.
        Assert.Equal(new[] { ads[1] }, ServerProfile().savedAds.Keys);
        // The local copy also holds the ad owner's short data under the same id.
        Assert.Equal("eve", RuntimeData.MyProfileData.savedAds[ads[1]].profileShortData.name);

        App.Click(Menu + "_menuView/_unsaveBtn");
        App.RunUntil(() => App.Shown(Menu + "_menuView/_saveBtn"));
        // After unsaving, both the server's list and the local list are empty.
        Assert.Empty(ServerProfile().savedAds);
        Assert.Empty(RuntimeData.MyProfileData.savedAds);
    }

    [Fact]
    public void ReportingAPostSendsTheChosenReason()
    {
        var (gus, _, ads) = Seller("gus@profile.example");
        App.Start(App.SignedIn(_server, "hal@profile.example"));
        App.RunUntil(() => RuntimeData.MyProfileData.name == "hal");
        Open(gus);
        OpenFirstAdMenu();

        App.Click(Menu + "_menuView/_reportBtn");
        var report = Menu + "_postReportView/_view/";
        // The report view is reached through the ad viewer's menu and fills in its reason options
        // before they show.
        App.RunUntil(() => App.Shown(report + "Option2"));
        Assert.Equal("Fraud or scam", App.Text(report + "Option2/Label"));
        // Chooses the second reason before submitting.
        App.Do("click " + report + "Option2", "toggled");
        App.Click(report + "_submitBtn");
        App.RunUntil(() => App.Shown(Toast));
        Assert.Equal("Sent", App.Text(Toast));
        Assert.False(App.Shown("Canvas/_postReportView/_view"));
        // The server logs the post id with the reason's text, once per report.
        Assert.Single(_server.Logged($"[report] post {ads[1]}: Fraud or scam"));
    }

    [Fact]
    public void BlockingAUserSendsATypedReasonAndTheyAreInMyBlockedUsers()
    {
        var (ivy, _, _) = Seller("ivy@profile.example");
        App.Start(App.SignedIn(_server, "jon@profile.example"));
        App.RunUntil(() => RuntimeData.MyProfileData.name == "jon");
        Open(ivy);
        OpenFirstAdMenu();

        App.Click(Menu + "_menuView/_blockUserBtn");
        var block = Menu + "_userReportView/_view/";
        App.RunUntil(() => App.Shown(block + "Option1"));
        Assert.Equal("Harassment", App.Text(block + "Option1/Label"));
        // Only text is typed here, and no option is toggled before submitting.
        App.Type(block + "_input", "rude messages");
        App.Click(block + "_submitBtn");
        App.RunUntil(() => App.Shown(Toast));
        Assert.Equal("Sent", App.Text(Toast));
        // Blocked users are keyed by user id, both on the server and in the local profile.
        Assert.Equal(new[] { ivy.id }, ServerProfile().blockedUsers.Keys);
        Assert.Equal("ivy", RuntimeData.MyProfileData.blockedUsers[ivy.id].name);
    }

    /// <summary>
    /// Signed in, opens the profile of a user who has posted nothing, and waits for their name.
    /// </summary>
    private void OpenNewUser(string login, string me)
    {
        // Signs in as the other login first, so that the app's own profile request returns that
        // user's id and name.
        RuntimeData.MyProfileData = App.SignedIn(_server, login);
        var user = RequestManagerTests.Call<MyProfileData>(RequestManager.GetMyProfileData).result;
        // The app then starts as the viewer, replacing that profile.
        App.Start(App.SignedIn(_server, me));
        App.RunUntil(() => App.Shown(App.Menu + "_myProfileButton"));
        AppManager.Instance.OpenProfile(new ProfileShortData { id = user.id, name = user.name }, null);
        // A user with no ads shows no AdCard, so the wait checks that the name text matches the
        // user.
        App.RunUntil(() => App.Shown(First + "_parentView/_name/Text") && App.Text(First + "_parentView/_name/Text") == user.name);
    }

    [Fact]
    public void TheMenuOpensByItsButtonAndItsItemsOrATapBesideItCloseIt()
    {
        OpenNewUser("kim@profile.example", "lou@profile.example");
        // This menu belongs to the profile page itself, not to the ad viewer's menu.
        const string menu = First + "_menu/";
        Assert.False(App.Shown(menu + "_menuView"));

        App.Click(menu + "_openerButton");
        Assert.True(App.Shown(menu + "_menuView/_reportButton"));
        // Choosing an item closes the menu.
        App.Click(menu + "_menuView/_reportButton");
        Assert.False(App.Shown(menu + "_menuView"));
        App.Click(menu + "_openerButton");
        // A tap on the background outside the items also closes it.
        App.Click(menu + "_menuView/_background");
        Assert.False(App.Shown(menu + "_menuView"));
    }

    [Fact]
    public void TheSystemBackClosesAnotherUsersProfile()
    {
        OpenNewUser("max@profile.example", "ned@profile.example");

        // The escape key acts as the system back, and the page goes away a few frames later.
        App.Do("key escape 0.1", "released escape");
        App.RunUntil(() => Player.Commands.Find("Canvas/OtherProfile(Clone)") == null);
        // Closing the page this way also sets the current user id back to 0.
        Assert.Equal(0, RuntimeData.CurrentUserId);
        Assert.True(App.Shown(App.Menu));
    }
}
