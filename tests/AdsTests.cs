/*
 * End-to-end tests of the app's advertisements against a shared test server. Each test makes its
 * own account, posts or changes ads over HTTP (user endpoints, and admin status endpoints through
 * the fixture), starts the app, acts on it through scene paths and text commands, and checks both
 * the screens and the server's profile JSON. Helpers write media files into the temp folder, post
 * an ad in the multipart shape the app sends, and bring a card found by its title to the front so
 * a path reaches it. xUnit runs the tests of the Server collection one after another, so they take
 * turns with the shared server and the static RuntimeData and PlayerLoopRunner.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using Data;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[Collection("Server")]
public class AdsTests
{
    /// <summary>
    /// These are scene paths as App and Player.Commands take them. Each segment is an object name,
    /// "(Clone)" is the name Unity gives an instantiated prefab, and the trailing slash lets a
    /// child's name be appended directly.
    /// </summary>
    private const string Maker = "Canvas/AdvertisementMaker(Clone)/";
    private const string Uploader = Maker + "_mediaUploader/";
    private const string Profile = "Canvas/MyProfile(Clone)/";
    private const string MyAds = Profile + "_firstView/_adsView/_myAdsView/";
    private const string SavedAds = Profile + "_firstView/_adsView/_savedAdsView/";
    private const string Viewer = Profile + "_myAdAlbomViewerView/_myAdAlbomViewer/";
    private readonly ServerFixture _server;

    public AdsTests(ServerFixture server)
    {
        _server = server;
        // xUnit makes a new instance of the class for each test, so the player loop is reset
        // before every test.
        PlayerLoopRunner.Reset();
    }

    /// <summary>
    /// Two images and a short video, made for the run.
    /// </summary>
    private static string[] Media()
    {
        // Every call writes the three files again into one shared folder (CreateDirectory does
        // nothing when the folder exists), so callers get the same paths each time. The file names
        // matter, because the ad maker's media rows are found by them.
        var dir = Path.Combine(Path.GetTempPath(), "ads-tests");
        Directory.CreateDirectory(dir);
        var files = new[] { Path.Combine(dir, "red.png"), Path.Combine(dir, "blue.png"), Path.Combine(dir, "clip.mp4") };
        // The red image is wider than tall and the blue one taller than wide. The crop-frame test
        // edits an ad whose image is the red one and then picks the blue one.
        File.WriteAllBytes(files[0], Png(640, 480, new Color32(255, 0, 0, 255)));
        File.WriteAllBytes(files[1], Png(300, 400, new Color32(0, 0, 255, 255)));
        File.WriteAllBytes(files[2], Mp4());
        return files;
    }

    private static byte[] Png(int width, int height, Color32 color)
    {
        var texture = new Texture2D(width, height);
        // One colour fills every pixel: 640 × 480 gives 307,200 copies for the red image.
        texture.SetPixels32(Enumerable.Repeat(color, width * height).ToArray());
        return texture.EncodeToPNG();
    }

    /// <summary>
    /// A short MP4 made with ffmpeg.
    /// </summary>
    private static byte[] Mp4()
    {
        var path = Path.Combine(Path.GetTempPath(), "ads-tests", "made.mp4");
        // ffmpeg runs only when made.mp4 is missing, so the clip is made once per temp folder and
        // then reused. ffmpeg must be on the PATH, or Process.Start throws. The clip is two
        // seconds of test pattern at 320×240 and 10 frames a second, which makes 20 frames.
        if (!File.Exists(path))
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ffmpeg",
                $"-loglevel error -y -f lavfi -i testsrc=duration=2:size=320x240:rate=10 -pix_fmt yuv420p \"{path}\"") { UseShellExecute = false }).WaitForExit();
        return File.ReadAllBytes(path);
    }

    /// <summary>
    /// An ad of the user with a token, with an image and a video, posted as the app posts one.
    /// </summary>
    private int PostAd(string token, string title)
    {
        using var client = new HttpClient();
        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
        using var content = new MultipartFormDataContent();
        var files = Media();
        content.Add(new StringContent("https://example.com"), "link");
        content.Add(new StringContent("3"), "duration");
        // link and duration are sent once. Each media then adds one entry to each of files[],
        // rotations[], prices[], titles[] and descriptions[], so the arrays line up by index:
        // first the red image with price 5, then the clip with price -1, both with the given
        // title.
        foreach (var (file, price) in new[] { (files[0], "5"), (files[2], "-1") })
        {
            content.Add(new ByteArrayContent(File.ReadAllBytes(file)), "files[]", Path.GetFileName(file));
            content.Add(new StringContent("0"), "rotations[]");
            content.Add(new StringContent(price), "prices[]");
            content.Add(new StringContent(title), "titles[]");
            content.Add(new StringContent("about " + title), "descriptions[]");
        }
        // This blocks on the tasks. The answer must be JSON with an id, or the parse or the Value
        // call fails the test.
        var answer = client.PostAsync(_server.Url + "/api/posts/add", content).Result.Content.ReadAsStringAsync().Result;
        return JObject.Parse(answer)["id"].Value<int>();
    }

    /// <summary>
    /// Returns the signed-in user's profile as the server holds it. Tests read its advertisements
    /// and savedAds to check what the app sent.
    /// </summary>
    private JObject Me(string token)
    {
        using var client = new HttpClient();
        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
        return JObject.Parse(client.GetStringAsync(_server.Url + "/api/users/profile/me").Result);
    }

    private string SignedInWithAds(string login, out int[] ads, params string[] titles)
    {
        // Ads are posted before the app starts, so its first load already has them. The wait ends
        // when the profile name equals the login's part before @, for example "ads3".
        var saved = App.SignedIn(_server, login);
        // ads keeps the order of titles, so ads[i] is the id of titles[i].
        ads = titles.Select(t => PostAd(saved.AuthData.Token, t)).ToArray();
        App.Start(saved);
        App.RunUntil(() => RuntimeData.MyProfileData.name == login.Split('@')[0]);
        return saved.AuthData.Token;
    }

    private static void OpenMyProfile()
    {
        App.Click(App.Menu + "_myProfileButton");
        // The profile counts as open once the content of my ads is shown.
        App.RunUntil(() => App.Shown(MyAds + "_content"));
    }

    /// <summary>
    /// The card of the ad with the title, in my ads or saved ads.
    /// </summary>
    private static string Card(string grid, string title)
    {
        var content = Player.Commands.Find(grid + "_content").transform;
        // First fails the test when no card has the title. Each card's title is read from the text
        // of its _uiItemsView/_title.
        var index = Enumerable.Range(0, content.childCount).First(i => content.GetChild(i).Find("_uiItemsView/_title").GetComponent<TMPro.TMP_Text>().text == title);
        // Cards share a name: bring this one first, where a path finds it.
        content.GetChild(index).SetSiblingIndex(0);
        // The trailing slash is there for reaching the card's children. Callers trim it to click
        // the card itself.
        return grid + "_content/AdCard(Clone)/";
    }

    private static string[] Titles(string grid) =>
        Player.Commands.Find(grid + "_content").GetComponentsInChildren<UI.AdAlbomPreviewer>().Select(p => p.AlbomData.medias.OfType<IAdMedia>().First().GetTitle()).ToArray();

    [Fact]
    public void AnAdIsMadeFromPickedMediaAndPublishedForReview()
    {
        App.Start(App.SignedIn(_server, "ads1@example.com"));
        App.RunUntil(() => RuntimeData.MyProfileData.name == "ads1");
        App.Click(App.Menu + "_adMakerButton");
        App.RunUntil(() => App.Shown(Uploader));
        // The counter shows uploaded media over the limit of 15, starting from 0 before anything
        // is picked.
        Assert.Equal("0/15", App.Text(Uploader + "_uploadedMediasCount"));

        // App.Do sends a text command and expects the given reply. Here the picker is handed the
        // two images and the clip.
        App.Do("pick " + string.Join(" ", Media()), "picked 3");
        App.Click(Uploader + "_uploadingButtonInsideView");
        App.RunUntil(() => App.Text(Uploader + "_uploadedMediasCount") == "3/15");
        App.Type(Uploader + "_title", "Bike");
        App.Type(Uploader + "_price", "120");
        // The field puts "$ " in front of the typed price, so 120 reads "$ 120".
        Assert.Equal("$ 120", Player.Commands.Find(Uploader + "_price").GetComponent<TMPro.TMP_InputField>().text);
        // Clicking the red image's row selects it, so the title and description typed next belong
        // to it. The server check below therefore expects "Bike" and "Red" on different medias and
        // one media with no title.
        App.Click(Uploader + "_albomPoolingView/_mask/_content/red.png");
        App.Type(Uploader + "_title", "Red");
        App.Type(Uploader + "_description", "A red one");
        App.Type(Uploader + "_link", "https://example.com");
        App.Click(Uploader + "Next");
        PlayerLoopRunner.RunFor(0.5f);
        // The drag and the two seconds after it let the day picker settle. The test needs only
        // more than 7 days, and then expects the server to store exactly the number shown as the
        // ad's duration.
        App.Do("drag " + Maker + "_timeSeterView/_timer -300", "dragged");
        PlayerLoopRunner.RunFor(2);
        var days = int.Parse(App.Text(Maker + "_timeSeterView/_timer/_selectedNumberText"));
        Assert.True(days > 7);
        App.Click(Maker + "_timeSeterView/Next");
        PlayerLoopRunner.RunFor(1);
        Assert.Equal("Bike", App.Text(Maker + "_albomViewerView/_albomViewer/_title"));
        Assert.Equal("$ 120", App.Text(Maker + "_albomViewerView/_albomViewer/_priceObject/_price"));

        App.Click(Maker + "_albomViewerView/_advertiseButton");
        // The loading mark on the menu's ad maker button shows at once, before any frame runs.
        Assert.True(App.Shown(App.Menu + "_adMakerButton/Loading"));
        // The upload is done when the pop-ups show the PostUploaded message. A tenth of a second
        // later the maker is gone and the menu is back.
        App.RunUntil(() => Player.Commands.Show("PopUps").Contains(Scriptables.Messages.Instance.PostUploaded));
        PlayerLoopRunner.RunFor(0.1f);
        Assert.False(App.Shown("Canvas/AdvertisementMaker(Clone)"));
        Assert.False(App.Shown(App.Menu + "_adMakerButton/Loading"));
        Assert.True(App.Shown(App.Menu));
        // Single fails the test unless the account has exactly one ad.
        var ad = (JObject)Me(RuntimeData.MyProfileData.AuthData.Token)["advertisements"].Single();
        Assert.Equal("InReview", ad["status"].Value<string>());
        Assert.Equal(days, ad["duration"].Value<int>());
        Assert.Equal(new[] { "Bike", "", "Red" }, ad["medias"].Select(m => m["title"].Value<string>()));
        // Its butterfly flies while it is in review.
        App.RunUntil(() => Player.Commands.Find("Butterflies").transform.childCount == 1);

        OpenMyProfile();
        Assert.Equal("In review", App.Text(Card(MyAds, "Bike") + "_adStatus/statusText"));
    }

    [Fact]
    public void TooManyOrTooLargeFilesOrAFailedUploadAreTold()
    {
        var token = App.SignedIn(_server, "ads2@example.com");
        App.Start(token);
        App.RunUntil(() => RuntimeData.MyProfileData.name == "ads2");
        App.Click(App.Menu + "_adMakerButton");
        App.RunUntil(() => App.Shown(Uploader));
        var big = Path.Combine(Path.GetTempPath(), "ads-tests", "big.png");
        using (var file = File.Create(big))
            file.SetLength((Scriptables.Settings.Instance.AdvertisementMediaMaxSize + 1) * 1024L * 1024);
        App.Do("pick " + big, "picked 1");
        App.Click(Uploader + "_uploadingButtonInsideView");
        // The size check runs on the click itself, so the pop-up is read without running a frame.
        Assert.Equal("Files should not be larger than 100MB", App.Text(App.PopUp + "_description"));
        App.Click(App.PopUp + "_okButton");

        // Fifteen copies of one image fill the limit exactly, so the upload through the other
        // button then exceeds it.
        App.Do("pick " + string.Join(" ", Enumerable.Repeat(Media()[0], 15)), "picked 15");
        App.Click(Uploader + "_uploadingButtonInsideView");
        App.RunUntil(() => App.Text(Uploader + "_uploadedMediasCount") == "15/15");
        App.Click(Uploader + "_viewResizer/_uploadingButtons/_uploadingButton");
        Assert.Equal("Files should not be more than 15", App.Text(App.PopUp + "_description"));
        App.Click(App.PopUp + "_okButton");

        // The account is gone meanwhile: the server refuses the ad, the view comes back with the
        // error and Try again.
        App.Click(Uploader + "Next");
        App.Click(Maker + "_timeSeterView/Next");
        using (var client = new HttpClient())
        {
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token.AuthData.Token);
            // The account is deleted through the user endpoint while the maker is open, so the
            // token the app holds stops working.
            client.PostAsync(_server.Url + "/api/users/delete", new FormUrlEncodedContent(new[] { new System.Collections.Generic.KeyValuePair<string, string>("password", "password1") })).Wait();
        }
        App.Click(Maker + "_albomViewerView/_advertiseButton");
        // The server answers the deleted account's token with 401, and the pop-up's text begins
        // with that code.
        App.RunUntil(() => App.Shown(App.PopUp + "_description") && App.Text(App.PopUp + "_description").StartsWith("Error 401"));
        Assert.Equal("Try again", App.Text(App.PopUp + "_okButton/Text"));
        // Besides Try again, the maker stays on its last step, with the button back to Advertise
        // and the loading mark off, so the ad can be sent again.
        Assert.True(App.Shown(Maker + "_albomViewerView/_advertiseButton"));
        Assert.Equal("Advertise", App.Text(Maker + "_albomViewerView/_advertiseButton/Text"));
        Assert.False(App.Shown(App.Menu + "_adMakerButton/Loading"));
    }

    [Fact]
    public void MyAdsShowTheirReviewStatusAndAreStoppedReadvertisedOrAskedWhyRejected()
    {
        // Four ads start in review. The admin posts below move the second to Active, the third to
        // Rejected with a reason and the fourth to Expended, and leave the first in review.
        var token = SignedInWithAds("ads3@example.com", out var ads, "Waiting", "Running", "Refused", "Over");
        _server.Post($"/admin/posts/{ads[1]}/status", ("status", "Active"));
        _server.Post($"/admin/posts/{ads[2]}/status", ("status", "Rejected"), ("reason", "Blurry photos"));
        _server.Post($"/admin/posts/{ads[3]}/status", ("status", "Expended"));
        OpenMyProfile();
        // Card texts for the server's statuses: InReview gives In review, Rejected and Expended
        // keep their words, and Active gives In process.
        Assert.Equal("In review", App.Text(Card(MyAds, "Waiting") + "_adStatus/statusText"));
        Assert.Equal("Rejected", App.Text(Card(MyAds, "Refused") + "_adStatus/statusText"));
        Assert.Equal("Expended", App.Text(Card(MyAds, "Over") + "_adStatus/statusText"));
        var running = Card(MyAds, "Running");
        Assert.Equal("In process", App.Text(running + "_adStatus/statusText"));
        Assert.StartsWith("Ends ", App.Text(running + "_adStatus/expendDateText"));

        // Stopping asks first. After OK, the card and the server both read Stoped, spelled as the
        // app and server spell it, and the activate button shows.
        App.Click(running + "_adStatus/stopButton");
        App.Click(App.PopUp + "_okButton");
        App.RunUntil(() => App.Text(running + "_adStatus/statusText") == "Stoped");
        Assert.True(App.Shown(running + "_adStatus/activateButton"));
        Assert.Equal("Stoped", Me(token)["advertisements"].First(a => a["id"].Value<int>() == ads[1])["status"].Value<string>());

        var over = Card(MyAds, "Over");
        // Readvertising an expended ad opens the day picker. Its accept sends the number shown,
        // after which the server holds that duration with Active status and the card reads In
        // process.
        App.Click(over + "_adStatus/reactivateButton");
        Assert.True(App.Shown(Profile + "_readvertiseView/_timer"));
        App.Do("drag " + Profile + "_readvertiseView/_timer -300", "dragged");
        PlayerLoopRunner.RunFor(2);
        var days = int.Parse(App.Text(Profile + "_readvertiseView/_timer/_selectedNumberText"));
        App.Click(Profile + "_readvertiseView/_timer/_acceptBtn");
        App.RunUntil(() => App.Text(over + "_adStatus/statusText") == "In process");
        Assert.False(App.Shown(Profile + "_readvertiseView"));
        var readvertised = Me(token)["advertisements"].First(a => a["id"].Value<int>() == ads[3]);
        Assert.Equal(days, readvertised["duration"].Value<int>());
        Assert.Equal("Active", readvertised["status"].Value<string>());

        App.Click(Card(MyAds, "Refused") + "_adStatus/showRejectMessageButton");
        // The reason is fetched on the click. The pop-up shows the reason given to the admin
        // endpoint, and by then the loader is hidden.
        App.RunUntil(() => App.Shown(App.PopUp + "_description") && App.Text(App.PopUp + "_description") == "Blurry photos");
        Assert.False(App.Shown("PopUps/_simpleLoader"));
    }

    [Fact]
    public void AFailedRejectReasonRequestIsToldAndTheLoaderGoes()
    {
        var token = SignedInWithAds("ads4@example.com", out var ads, "Refused");
        _server.Post($"/admin/posts/{ads[0]}/status", ("status", "Rejected"), ("reason", "No"));
        OpenMyProfile();
        // The ad is gone from the server meanwhile: the request for the reason fails.
        using (var client = new HttpClient())
        {
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
            // ids takes a JSON array as text, such as "[12]" for an ad with id 12.
            client.PostAsync(_server.Url + "/api/posts/delete", new FormUrlEncodedContent(new[] { new System.Collections.Generic.KeyValuePair<string, string>("ids", $"[{ads[0]}]") })).Wait();
        }
        App.Click(Card(MyAds, "Refused") + "_adStatus/showRejectMessageButton");
        // The loader shows on the click itself, before the request ends.
        Assert.True(App.Shown("PopUps/_simpleLoader"));
        App.RunUntil(() => Player.Commands.Show("PopUps").Contains(Scriptables.Messages.Instance.SomethingWentWrong));
        Assert.False(App.Shown("PopUps/_simpleLoader"));
        // The failure is reported only through the SomethingWentWrong message, without the PopUp
        // dialog, and the loader goes.
        Assert.False(App.Shown("PopUps/PopUp"));
    }

    [Fact]
    public void MyAdIsDeletedFromItsViewerOrSeveralByALongPress()
    {
        // Only the first ad is made Active, and the viewer's delete warning differs for it.
        var token = SignedInWithAds("ads5@example.com", out var ads, "One", "Two", "Three", "Four");
        _server.Post($"/admin/posts/{ads[0]}/status", ("status", "Active"));
        OpenMyProfile();

        App.Click(Card(MyAds, "One").TrimEnd('/'));
        App.RunUntil(() => App.Shown(Viewer + "_deleteButton"));
        Assert.Equal("One", App.Text(Viewer + "_title"));
        App.Click(Viewer + "_deleteButton");
        // An active ad is warned that it will be stopped and deleted. The ad in review below gets
        // the plain delete question.
        Assert.Equal("Are you sure you want to stop and delete this advertisement?", App.Text(App.PopUp + "_description"));
        App.Click(App.PopUp + "_okButton");
        App.RunUntil(() => Player.Commands.Show("PopUps").Contains("\"Deleted\""));
        Assert.False(App.Shown(Viewer));
        // The three ads left are listed in reverse of their posting order.
        Assert.Equal(new[] { "Four", "Three", "Two" }, Titles(MyAds));

        App.Click(Card(MyAds, "Two").TrimEnd('/'));
        App.RunUntil(() => App.Shown(Viewer + "_deleteButton"));
        App.Click(Viewer + "_deleteButton");
        Assert.Equal("Are you sure you want to delete this advertisement?", App.Text(App.PopUp + "_description"));
        // Cancel keeps the ad, and back closes the viewer before the long press.
        App.Click(App.PopUp + "_cancelButton");
        App.Click(Viewer + "_backButton");

        // Holding Two for a second enters select mode with Two selected. Checking Four adds it, so
        // both are deleted and only Three is left, on screen and on the server.
        App.Do("hold " + Card(MyAds, "Two").TrimEnd('/') + " 1", "held");
        Assert.True(App.Shown(MyAds + "_selectModeToolBar"));
        App.Click(Card(MyAds, "Four") + "_checkBoxView/_checkBox");
        App.Click(MyAds + "_selectModeToolBar/_deleteSelectedsButton");
        Assert.Equal("Are you sure you want to delete these advertisements?", App.Text(App.PopUp + "_description"));
        App.Click(App.PopUp + "_okButton");
        App.RunUntil(() => Titles(MyAds).Length == 1);
        Assert.Equal(new[] { "Three" }, Titles(MyAds));
        Assert.False(App.Shown(MyAds + "_selectModeToolBar"));
        Assert.Equal(new[] { ads[2] }, Me(token)["advertisements"].Select(a => a["id"].Value<int>()));
    }

    [Fact]
    public void SavedAdsOpenInTheirViewerAndAreRemovedOneOrSeveral()
    {
        var seller = App.SignedIn(_server, "adseller@example.com").AuthData.Token;
        // The seller's ads are made Active before the second account saves them.
        var saved = new[] { "Lamp", "Desk", "Chair" }.Select(t => PostAd(seller, t)).ToArray();
        foreach (var id in saved)
            _server.Post($"/admin/posts/{id}/status", ("status", "Active"));
        // The second account posts no ads. Its token saves each of the seller's ads through the
        // API.
        var token = SignedInWithAds("ads6@example.com", out _);
        foreach (var id in saved)
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
            client.PostAsync(_server.Url + "/api/users/posts/save", new FormUrlEncodedContent(new[] { new System.Collections.Generic.KeyValuePair<string, string>("adId", id.ToString()) })).Wait();
        }
        // The app restarts with only the auth data, so the profile, saved ads included, is loaded
        // again from the server.
        App.Start(new MyProfileData { AuthData = RuntimeData.MyProfileData.AuthData });
        App.RunUntil(() => RuntimeData.MyProfileData.savedAds.Count == 3);
        OpenMyProfile();
        App.Click(Profile + "_firstView/_adsView/_savedAdsViewButton");
        App.RunUntil(() => Titles(SavedAds).Length == 3);
        // A saved card shows the seller's name, which is the part of the seller's login before @.
        Assert.Equal("adseller", App.Text(Card(SavedAds, "Lamp") + "_profileShortDataViewer/_name"));

        const string viewer = Profile + "_savedAdAlbomViewerView/_savedAdAlbomViewer/";
        App.Click(Card(SavedAds, "Lamp").TrimEnd('/'));
        App.RunUntil(() => App.Shown(viewer + "_romoveFromSavedAdsButton"));
        Assert.Equal("adseller", App.Text(viewer + "_profileShortDataViewer/_name"));
        App.Click(viewer + "_romoveFromSavedAdsButton");
        Assert.Equal("Are you sure you want to remove this advertisement from saved list?", App.Text(App.PopUp + "_description"));
        App.Click(App.PopUp + "_okButton");
        App.RunUntil(() => !App.Shown(viewer));
        // The order of the two remaining ads is not checked, so the titles are sorted.
        Assert.Equal(new[] { "Chair", "Desk" }, Titles(SavedAds).OrderBy(t => t));

        App.Do("hold " + Card(SavedAds, "Desk").TrimEnd('/') + " 1", "held");
        // Select all covers both remaining cards. Afterwards the server and RuntimeData must both
        // hold no saved ads.
        App.Click(SavedAds + "_selectModeToolBar/_selectAllButton");
        App.Click(SavedAds + "_selectModeToolBar/_deleteSelectedsButton");
        App.Click(App.PopUp + "_okButton");
        App.RunUntil(() => Titles(SavedAds).Length == 0);
        Assert.Empty(Me(token)["savedAds"]);
        Assert.Empty(RuntimeData.MyProfileData.savedAds);
    }

    [Fact]
    public void MyAdIsEditedInTheAdMakerAndTheServerKeepsTheChanges()
    {
        var token = SignedInWithAds("ads7@example.com", out var ads, "Old");
        OpenMyProfile();
        App.Click(Card(MyAds, "Old").TrimEnd('/'));
        App.RunUntil(() => App.Shown(Viewer + "_editButton"));
        PlayerLoopRunner.RunFor(1);
        App.Click(Viewer + "_editButton");
        const string editor = Profile + "_adMaker/_mediaUploader/";
        // There are two medias because PostAd sent an image and the clip. The link is filled in
        // from the ad.
        App.RunUntil(() => App.Shown(editor) && App.Text(editor + "_uploadedMediasCount") == "2/15");
        Assert.Equal("https://example.com", Player.Commands.Find(editor + "_link").GetComponent<TMPro.TMP_InputField>().text);
        PlayerLoopRunner.RunFor(0.5f);
        // The image row is found by its media and then clicked by whatever name it has.
        var image = Player.Commands.Find(editor + "_albomPoolingView/_mask/_content").GetComponentsInChildren<UI.AlbomMediaSeter>().First(row => row._mediaData is IImage);
        App.Click(editor + "_albomPoolingView/_mask/_content/" + image.name);
        App.Type(editor + "_title", "New");
        App.Type(editor + "_price", "7");
        // Picking the blue image adds a third media to the same ad.
        App.Do("pick " + Media()[1], "picked 1");
        App.Click(editor + "_viewResizer/_uploadingButtons/_uploadingButton");
        App.RunUntil(() => App.Text(editor + "_uploadedMediasCount") == "3/15");
        App.Click(editor + "Next");
        App.Click(Profile + "_adMaker/_timeSeterView/Next");
        App.Click(Profile + "_adMaker/_albomViewerView/_advertiseButton");
        App.RunUntil(() => Player.Commands.Show("PopUps").Contains("\"Updated\""));
        Assert.False(App.Shown(Profile + "_adMaker"));
        App.RunUntil(() => App.Shown(Viewer + "_editButton"));
        var ad = Me(token)["advertisements"].Single();
        // Editing keeps the ad's id and changes the ad in place: three medias, one of them titled
        // New at price 7.
        Assert.Equal(ads[0], ad["id"].Value<int>());
        Assert.Equal(3, ad["medias"].Count());
        Assert.Contains(ad["medias"], m => m["title"].Value<string>() == "New" && m["price"].Value<double>() == 7);
    }

    [Fact]
    public void AMediaPickedRightAfterTheCropFrameIsNarrowedKeepsTheFrameItGets()
    {
        SignedInWithAds("ads10@example.com", out _, "Framed");
        OpenMyProfile();
        App.Click(Card(MyAds, "Framed").TrimEnd('/'));
        App.RunUntil(() => App.Shown(Viewer + "_editButton"));
        PlayerLoopRunner.RunFor(1);
        App.Click(Viewer + "_editButton");
        const string editor = Profile + "_adMaker/_mediaUploader/";
        // The frame's _leftDrag handle narrows it. Show gives the frame's text, which is compared
        // before and after two seconds.
        const string frame = editor + "_viewResizer/_areaView/_resizeView";
        App.RunUntil(() => App.Shown(editor) && App.Text(editor + "_uploadedMediasCount") == "2/15");
        PlayerLoopRunner.RunFor(0.5f);
        var image = Player.Commands.Find(editor + "_albomPoolingView/_mask/_content").GetComponentsInChildren<UI.AlbomMediaSeter>().First(row => row._mediaData is IImage);
        App.Click(editor + "_albomPoolingView/_mask/_content/" + image.name);
        PlayerLoopRunner.RunFor(0.5f);

        // The wide picture's frame narrowed from the left would grow back a second later.
        App.Do("drag " + frame + "/_leftDrag 200", "dragged");
        App.Do("pick " + Media()[1], "picked 1");
        App.Click(editor + "_viewResizer/_uploadingButtons/_uploadingButton");
        App.RunUntil(() => App.Text(editor + "_uploadedMediasCount") == "3/15");
        // The frame as it stands right after the new media is picked must still be the same two
        // seconds later.
        var picked = Player.Commands.Show(frame);
        PlayerLoopRunner.RunFor(2);
        Assert.Equal(picked, Player.Commands.Show(frame));
    }

    [Fact]
    public void DraggingTheVideoSliderScrubsTheVideo()
    {
        SignedInWithAds("ads-slider@example.com", out _, "Clip");
        OpenMyProfile();
        App.Click(Card(MyAds, "Clip").TrimEnd('/'));
        App.RunUntil(() => App.Shown(Viewer + "_deleteButton"));
        // Swiping the medias left by 600 moves from the ad's image to its clip, the second media
        // PostAd sends.
        App.Do("drag " + Viewer + "_mediasParent -600", "dragged");
        App.RunUntil(() => App.Shown(Viewer + "_videoSlider"));
        var video = Player.Commands.Find(Viewer + "_mediasParent").GetComponentInChildren<UnityEngine.Video.VideoPlayer>();
        // The clip's time starts in its first half, where the drag below starts.
        Assert.True(video.time / video.length < 0.5);

        // From the middle of the bar to four fifths of it.
        App.Do("drag " + Viewer + "_videoSlider/_slider 300", "dragged");
        // The time is set during the drag itself. Going from 0.5 to 0.8 of the bar with a drag of
        // 300 means the bar spans 1000 along the drag.
        Assert.InRange(video.time / video.length, 0.79, 0.85);
        PlayerLoopRunner.RunFor(0.1f);
        // After a tenth of a second the slider follows the video. The wider upper bound leaves
        // room for playback that has moved on.
        Assert.InRange(Player.Commands.Find(Viewer + "_videoSlider/_slider").GetComponent<UnityEngine.UI.Slider>().value, 0.79f, 0.86f);
    }

    private static void OpenAdMaker(ServerFixture server, string login)
    {
        App.Start(App.SignedIn(server, login));
        App.RunUntil(() => RuntimeData.MyProfileData.name == login.Split('@')[0]);
        App.Click(App.Menu + "_adMakerButton");
        App.RunUntil(() => App.Shown(Uploader));
    }

    [Fact]
    public void TheSystemBackClosesTheAdMakerAndTheMenuComesBack()
    {
        OpenAdMaker(_server, "ads-back@example.com");
        Assert.False(App.Shown(App.Menu));

        // Escape is held for a tenth of a second. The menu is back at once, while the maker's
        // object is destroyed on a later frame, after which Find gives null.
        App.Do("key escape 0.1", "released escape");
        Assert.True(App.Shown(App.Menu));
        App.RunUntil(() => Player.Commands.Find("Canvas/AdvertisementMaker(Clone)") == null);
    }

    [Fact]
    public void AnAdMakerInputRisesOntoTheKeyboardAndGoesBackWhenItCloses()
    {
        OpenAdMaker(_server, "ads-keys@example.com");
        App.Do("click " + Uploader + "_price", "selected");
        PlayerLoopRunner.RunFor(0.2f);
        // Selecting the price lifts it to full width and 100 high, sitting on y 768. The title
        // stays at rest.
        Assert.StartsWith("_price on screen from (0.00, 768.00) to (1080.00, 868.00)", Player.Commands.Show(Uploader + "_price"));
        Assert.StartsWith("_title on screen from (490.00, 960.00)", Player.Commands.Show(Uploader + "_title"));
        App.Type(Uploader + "_price", "120");
        PlayerLoopRunner.RunFor(0.2f);
        // Once typing ends, the price goes back to rest as 100 by 100 from (490, 960) and shows "$
        // 120".
        Assert.StartsWith("_price on screen from (490.00, 960.00) to (590.00, 1060.00) [input: \"$ 120\"]", Player.Commands.Show(Uploader + "_price"));

        // The description's view rises from where it rests onto the keyboard.
        App.Do("click " + Uploader + "_description", "selected");
        PlayerLoopRunner.RunFor(0.2f);
        Assert.StartsWith("_description on screen from (0.00, 768.00) to (1080.00, 1068.00)", Player.Commands.Show(Uploader + "_description"));
        App.Type(Uploader + "_description", "A red one");
        PlayerLoopRunner.RunFor(0.2f);
        // After typing, the description is back at rest, 368 lower (768 down to 400) and 300 high
        // both times.
        Assert.StartsWith("_description on screen from (0.00, 400.00) to (1080.00, 700.00)", Player.Commands.Show(Uploader + "_description"));
    }

    [Fact]
    public void TheFeedViewersDescriptionOpensOnATapAndClosesOnTheNext()
    {
        // Only the id of the video ad is used.
        var (_, video) = WorldFeedTests.MakeAds(_server, "ads-opener@example.com");
        App.Start(firstRunInProcess: true);
        // Card here is a local function that hides the class's Card(grid, title). It finds the
        // active pooled world object that shows the video ad and is visible to a camera.
        WorldMediaObjectController Card() => WorldMediaObjectsPooler.Instance.AllInstances.FirstOrDefault(p =>
            p.gameObject.activeInHierarchy && p.AdAndOwnerData?.adAlbomData.id == video && p.GetComponent<Renderer>().isVisible);
        App.RunUntil(() => Card() != null);
        // The card's world position becomes a screen point, rounded to whole pixels for the tap.
        var point = Camera.main.WorldToScreenPoint(Card().transform.position);
        App.Do($"tap {Mathf.RoundToInt(point.x)} {Mathf.RoundToInt(point.y)}", "tapped");
        const string description = "Canvas/AdsFeedViewer(Clone)/_adFeedViewer/_otherAdAlbomViewerView/_otherAdAlbomViewer/_descriptionView";
        App.RunUntil(() => App.Shown(description));
        float Height() => ((RectTransform)Player.Commands.Find(description).transform).rect.height;
        PlayerLoopRunner.RunFor(0.1f);
        // The description opens at 150 high, and each tap toggles it between 600 and 150.
        Assert.Equal(150, Height());

        App.Click(description);
        PlayerLoopRunner.RunFor(0.1f);
        Assert.Equal(600, Height());
        App.Click(description);
        PlayerLoopRunner.RunFor(0.1f);
        Assert.Equal(150, Height());
    }
}
