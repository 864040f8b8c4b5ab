/*
 * Checks the my-profile page end to end against the shared test server. It covers showing and
 * saving fields, the main media's length limit, crop and delete, the folding panels, and the full
 * life of a personal album. It also covers render texture reuse, back-key closing, inputs raised
 * over the keyboard, and video pausing under another user's profile. Most tests sign in through
 * OpenMyProfile, which returns the bearer token. They act through App and Player.Commands on paths
 * built from the constants below, then confirm the server state by calling Me. Image and Video
 * write temporary files that the pick command hands to the app's file panel.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// My profile page, opened from the menu, driven with the typed commands.
/// </summary>
[Collection("Server")]
public class MyProfileTests
{
    /// <summary>
    /// Paths nest by appending to a parent that ends in a slash, e.g. First is
    /// Canvas/MyProfile(Clone)/_firstView/ and Uploader is that plus _mediaUploader/.
    /// </summary>
    public const string Page = "Canvas/MyProfile(Clone)/";
    public const string First = Page + "_firstView/";
    private const string Uploader = First + "_mediaUploader/";
    private const string Alboms = First + "_parentView/_topView/_mediasView/";
    private const string Maker = Page + "_albomMaker/";
    private const string Viewer = Page + "_albomViewerView/_albomViewer/";
    /// <summary>
    /// Holds the fixture whose URL every server call and sign-in below uses.
    /// </summary>
    private readonly ServerFixture _server;

    public MyProfileTests(ServerFixture server)
    {
        _server = server;
        // Reset for every test, since xUnit builds a new instance per test.
        PlayerLoopRunner.Reset();
    }

    /// <summary>
    /// Starts signed in as the login and opens my profile from the menu; returns the token.
    /// </summary>
    public static string OpenMyProfile(ServerFixture server, string login)
    {
        // The returned data boots the app already signed in. Its AuthData.Token is the bearer
        // token the tests later pass to Me.
        var saved = App.SignedIn(server, login);
        App.Start(saved);
        App.RunUntil(() => App.Shown(App.Menu + "_myProfileButton"));
        App.Click(App.Menu + "_myProfileButton");
        App.RunUntil(() => App.Shown(First + "_name"));
        return saved.AuthData.Token;
    }

    /// <summary>
    /// Fetches the signed-in user's profile JSON from /api/users/profile/me with the bearer token.
    /// It blocks on the request, so it can be called inside RunUntil predicates to poll the server.
    /// </summary>
    public static JObject Me(ServerFixture server, string token)
    {
        using var client = new HttpClient();
        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
        return JObject.Parse(client.GetStringAsync(server.Url + "/api/users/profile/me").Result);
    }

    /// <summary>
    /// Writes a solid red PNG of the given size to the temp folder and returns its path; the app
    /// renders it as [picture WxH], e.g. face.png as [picture 300x200].
    /// </summary>
    private static string Image(string name, int width, int height)
    {
        var texture = new Texture2D(width, height);
        texture.SetPixels(Enumerable.Repeat(Color.red, width * height).ToArray());
        var path = Path.Combine(Path.GetTempPath(), name);
        File.WriteAllBytes(path, texture.EncodeToPNG());
        return path;
    }

    /// <summary>
    /// An MP4 header (moov/mvhd) that gives the video's length in seconds.
    /// </summary>
    private static string Video(string name, int seconds)
    {
        // Big-endian 32-bit value as the MP4 format stores it, made by reversing BitConverter's
        // bytes on a little-endian host.
        byte[] U32(int v) => Enumerable.Reverse(BitConverter.GetBytes(v)).ToArray();
        // The mvhd box is 4 bytes of size, 4 of type and 12 zero bytes for version, flags and
        // creation and modification times, then a 1000 timescale and a seconds*1000 duration, 28
        // bytes in all. For 40 seconds the duration is 40000, which is 40 s at that timescale.
        var mvhd = U32(28).Concat(System.Text.Encoding.ASCII.GetBytes("mvhd")).Concat(new byte[12]).Concat(U32(1000)).Concat(U32(seconds * 1000));
        // moov wraps mvhd: 8 header bytes plus 28 gives the 36 written as its size.
        var moov = U32(36).Concat(System.Text.Encoding.ASCII.GetBytes("moov")).Concat(mvhd).ToArray();
        var path = Path.Combine(Path.GetTempPath(), name);
        File.WriteAllBytes(path, moov);
        return path;
    }

    /// <summary>
    /// Waits until the pop-ups layer shows the text in quotes, the way Show renders a label.
    /// </summary>
    private static void Toast(string text) => App.RunUntil(() => Player.Commands.Show("PopUps").Contains($"\"{text}\""));

    [Fact]
    public void MyProfileShowsMyDataWithMyLoginLockedAndClosesAgain()
    {
        OpenMyProfile(_server, "gina@myprofile.example.com");

        // The name starts as gina, the login before the @.
        Assert.Contains("_name [input: \"gina\"]", Player.Commands.Show(First));
        // [input, off:] marks the email as not interactable; the type command below must be
        // refused with that reply.
        Assert.Contains("_email [input, off: \"gina@myprofile.example.com\"]", Player.Commands.Show(First));
        Assert.Contains("_phoneNumber [input: \"\"]", Player.Commands.Show(First));
        Assert.Equal("0", App.Text(First + "_viewsShower/_text"));
        App.RunUntil(() => App.Text(First + "_karma/_text") == "0 %");
        Assert.Equal("input not interactable", Player.Commands.Run("type " + First + "_email x@myprofile.example.com", _ => { }));

        App.Click(First + "_backButton");
        // Closed means the page's clone is gone and the menu button shows again.
        App.RunUntil(() => Player.Commands.Find(Page) == null && App.Shown(App.Menu + "_myProfileButton"));
    }

    [Fact]
    public void AChangedFieldIsSavedOnTheServerAndAnUnchangedOneSendsNothing()
    {
        var token = OpenMyProfile(_server, "hank@myprofile.example.com");

        App.Type(First + "_bio", "Bikes and boards");
        Toast("Bio successfully updated");
        // Polling Me gives the save request time to reach the server before the bio is compared.
        App.RunUntil(() => (string)Me(_server, token)["bio"] == "Bikes and boards");
        App.Type(First + "_name", "Hank");
        Toast("Name successfully updated");
        Assert.Equal("Hank", (string)Me(_server, token)["name"]);

        // Waits for the earlier toasts to go, so the check at the end can't see a stale one.
        App.RunUntil(() => !Player.Commands.Show("PopUps").Contains("successfully updated"));
        // The same bio again is no change. After a second no toast has appeared, so nothing was
        // saved.
        App.Type(First + "_bio", "Bikes and boards");
        PlayerLoopRunner.RunFor(1);
        Assert.DoesNotContain("successfully updated", Player.Commands.Show("PopUps"));
    }

    [Fact]
    public void TheMainMediaIsPickedSavedPreviewedOnHoldAndDeleted()
    {
        var token = OpenMyProfile(_server, "ivy@myprofile.example.com");

        // A 40-second header against the 5-second limit. The file is only the moov header, which
        // is enough for the length check.
        App.Do("pick " + Video("long.mp4", 40), "picked 1");
        App.Click(Uploader + "_uploadingButtonInsideView");
        Assert.Equal("Videos should not be longer than 5 seconds", App.Text(App.PopUp + "_description"));
        App.Click(App.PopUp + "_okButton");

        App.Do("pick " + Image("face.png", 300, 200), "picked 1");
        App.Click(Uploader + "_uploadingButtonInsideView");
        // Before saving, the 300x200 image shows uncropped in the uploader.
        App.RunUntil(() => Player.Commands.Show(Uploader).Contains("_rawImage [picture 300x200]"));
        App.Click(Uploader + "_viewResizer/_profileMainMediaSaveButton");
        Toast("Saved");
        Assert.Equal("ProfileMainImage", (string)Me(_server, token)["mainMedia"]["type"]);
        Assert.False(App.Shown(Uploader + "_viewResizer"));
        // Cropped to the square frame.
        Assert.Contains("_view [picture 200x200]", Player.Commands.Show(First + "_mainMediaView"));

        // Holding the main media reopens the uploader with the saved 200x200 crop, from which it
        // can be deleted; the pop-up's ok confirms the delete.
        App.Do("hold " + First + "_mainMediaView/_profileMainMediaView", "held");
        App.RunUntil(() => Player.Commands.Show(Uploader).Contains("_rawImage [picture 200x200]"));
        App.Click(Uploader + "_viewResizer/_deleteButton");
        App.Click(App.PopUp + "_okButton");
        Toast("Deleted");
        // On the server mainMedia becomes JSON null; the view loses its picture and the upload
        // button returns.
        Assert.Equal(JTokenType.Null, Me(_server, token)["mainMedia"].Type);
        Assert.DoesNotContain("picture", Player.Commands.Show(First + "_mainMediaView"));
        Assert.True(App.Shown(Uploader + "_uploadingButtonInsideView"));
    }

    [Fact]
    public void OnlyOnePanelIsFoldedOutAtATime()
    {
        OpenMyProfile(_server, "jack@myprofile.example.com");
        // Both panels start folded.
        Assert.False(App.Shown(Alboms) || App.Shown(First + "_parentView/_bottomView/_settingsView"));

        App.Click(First + "_parentView/_topView/_topViewButton");
        PlayerLoopRunner.RunFor(1);
        Assert.True(App.Shown(Alboms));
        // Unfolding the bottom panel folds the top one away; after 1.5 s the input blocker in
        // PopUps is gone too.
        App.Click(First + "_parentView/_bottomView/_bottomViewButton");
        PlayerLoopRunner.RunFor(1.5f);
        Assert.True(App.Shown(First + "_parentView/_bottomView/_settingsView"));
        Assert.False(App.Shown(Alboms));
        Assert.False(App.Shown("PopUps/_uiInputDisabler"));
    }

    [Fact]
    public void APersonalAlbomIsCreatedViewedEditedAndDeleted()
    {
        var token = OpenMyProfile(_server, "kate@myprofile.example.com");
        App.Click(First + "_parentView/_topView/_topViewButton");
        App.RunUntil(() => App.Shown(Alboms));

        App.Do($"pick {Image("one.png", 40, 60)}", "picked 1");
        App.Click(Alboms + "_createAlbomButton");
        // The first pick becomes the maker's first media; the counter shows 1 of 15.
        App.RunUntil(() => App.Text(Maker + "_uploadedMediasCount") == "1/15");
        // The title applies to the current media: First for the first, then Second and a
        // description once the second is added.
        App.Type(Maker + "_title", "First");
        App.Do($"pick {Image("two.png", 60, 40)}", "picked 1");
        App.Click(Maker + "_mediaUploader/_viewResizer/_uploadingButtons/_uploadingButton");
        App.RunUntil(() => App.Text(Maker + "_uploadedMediasCount") == "2/15");
        App.Type(Maker + "_title", "Second");
        App.Type(Maker + "_description", "The second one");
        App.Click(Maker + "_okButton");
        Toast("Saved");
        var album = (JObject)Me(_server, token)["personalAlboms"].Single();
        // The server lists the newer media first: Second, then First.
        Assert.Equal(new[] { "Second", "First" }, album["medias"].Select(m => (string)m["title"]));
        App.RunUntil(() => Player.Commands.Show(Alboms).Contains("_title \"Second\""));

        // The carousel: a swipe to the left shows the next media, a short one snaps back.
        App.Click(Alboms + "_albomsView/_content/PersonalAlbomPreviewer(Clone)");
        App.RunUntil(() => App.Shown(Viewer + "_title"));
        Assert.Equal("Second", App.Text(Viewer + "_title"));
        Assert.Equal("The second one", App.Text(Viewer + "_descriptionView/_description"));
        // A 50 px drag left snaps back to Second; a 400 px drag moves on to First, and the
        // selected dot moves to sibling index 1.
        App.Do("drag " + Viewer + " -50", "dragged");
        PlayerLoopRunner.RunFor(0.5f);
        Assert.Equal("Second", App.Text(Viewer + "_title"));
        App.Do("drag " + Viewer + " -400", "dragged");
        App.RunUntil(() => App.Text(Viewer + "_title") == "First");
        Assert.Equal(1, Player.Commands.Find(Viewer + "Dots/_selectedPoint").transform.GetSiblingIndex());
        Assert.Empty(App.Exceptions);

        // Edit: the first media is removed, the other retitled.
        App.Click(Viewer + "_editButton");
        // First's id, second in the server's list, names its pooled item <id>.jpg in the maker.
        var first = (int)album["medias"][1]["id"];
        App.RunUntil(() => App.Shown(Maker + $"_albomPoolingView/_mask/_content/{first}.jpg/Image"));
        App.Click(Maker + $"_albomPoolingView/_mask/_content/{first}.jpg");
        App.RunUntil(() => App.Shown(Maker + "_mediaUploader/_viewResizer/_deleteButton"));
        App.Click(Maker + "_mediaUploader/_viewResizer/_deleteButton");
        App.RunUntil(() => App.Text(Maker + "_uploadedMediasCount") == "1/15");
        App.Type(Maker + "_title", "Only");
        App.Click(Maker + "_okButton");
        Toast("Updated");
        // One media remains on the server, retitled Only.
        Assert.Equal("Only", (string)Me(_server, token)["personalAlboms"].Single()["medias"].Single()["title"]);
        App.RunUntil(() => App.Shown(Viewer + "_title") && App.Text(Viewer + "_title") == "Only");

        App.Click(Viewer + "_deleteButton");
        Assert.Equal("Are you sure you want to delete this album?", App.Text(App.PopUp + "_description"));
        App.Click(App.PopUp + "_okButton");
        Toast("Deleted");
        Assert.Empty(Me(_server, token)["personalAlboms"]);
        // The server has no albums, and the album list in the view has no children.
        App.RunUntil(() => App.Shown(Alboms) && Player.Commands.Find(Alboms + "_albomsView/_content").transform.childCount == 0);
    }

    [Fact]
    public void AnAlbumCardsVideoFreesItsRenderTextureWhenPreparedAgain()
    {
        var saved = App.SignedIn(_server, "olaf@myprofile.example.com");
        // RuntimeData.MyProfileData is set to the signed-in data before the album, holding one
        // 3-second video, is posted directly through RequestManager.
        RuntimeData.MyProfileData = saved;
        var album = new Data.MyPersonalAlbomData { medias = new System.Collections.Generic.List<Data.MediaData> { new Data.PersonalVideoData(Video("card.mp4", 3), 0) } };
        RequestManagerTests.Call<Data.MyPersonalAlbomData>((ok, err) => RequestManager.PostPersonalAlbom(album, ok, err));
        App.Start(saved);
        App.RunUntil(() => App.Shown(App.Menu + "_myProfileButton"));
        App.Click(App.Menu + "_myProfileButton");
        App.RunUntil(() => App.Shown(First + "_name"));
        var video = Alboms + "_albomsView/_content/PersonalAlbomPreviewer(Clone)/Video(Clone)/_view";
        // Null while the card's view isn't in the scene, through the ?. on Find.
        Texture Shown() => Player.Commands.Find(video)?.GetComponent<UnityEngine.UI.RawImage>().texture;

        App.Click(First + "_parentView/_topView/_topViewButton");
        PlayerLoopRunner.RunFor(1);
        App.RunUntil(() => Shown() != null);
        // Kept to compare with the texture made when the card prepares its video again.
        var first = Shown();
        // Folding the albums away and out again prepares the card's video again.
        App.Click(First + "_parentView/_bottomView/_bottomViewButton");
        App.RunUntil(() => !App.Shown(Alboms));
        App.Click(First + "_parentView/_topView/_topViewButton");
        App.RunUntil(() => Shown() != null && Shown() != first);
        // Unity's == treats a destroyed object as null, so this holds only once the earlier
        // texture has been freed.
        Assert.True(first == null, "the earlier render texture is still alive");
    }

    [Fact]
    public void TheSystemBackClosesMyProfile()
    {
        OpenMyProfile(_server, "lena@myprofile.example.com");

        // Escape closes the page just as the back button does.
        App.Do("key escape 0.1", "released escape");
        App.RunUntil(() => Player.Commands.Find(Page) == null && App.Shown(App.Menu + "_myProfileButton"));
    }

    [Fact]
    public void TheAlbumDescriptionRisesWithTheMakerOntoTheKeyboardAndGoesBack()
    {
        OpenMyProfile(_server, "mia@myprofile.example.com");
        App.Click(First + "_parentView/_topView/_topViewButton");
        App.RunUntil(() => App.Shown(Alboms));
        App.Do($"pick {Image("lake.png", 40, 60)}", "picked 1");
        App.Click(Alboms + "_createAlbomButton");
        App.RunUntil(() => App.Text(Maker + "_uploadedMediasCount") == "1/15");
        var resting = Player.Commands.Show(Maker + "_description");
        // At rest the description spans y 1820 to 1920.
        Assert.StartsWith("_description on screen from (0.00, 1820.00) to (1080.00, 1920.00)", resting);

        App.Do("click " + Maker + "_description", "selected");
        PlayerLoopRunner.RunFor(0.2f);
        // Pinned to the bottom of the maker, which stands on the keyboard; the overflow over it hides.
        Assert.StartsWith("_description on screen from (0.00, 768.00) to (1080.00, 868.00)", Player.Commands.Show(Maker + "_description"));
        Assert.False(App.Shown(Maker + "_overflow"));

        App.Type(Maker + "_description", "At the lake");
        PlayerLoopRunner.RunFor(0.2f);
        // After typing, it returns to its resting dump with the text filled in, and the overflow
        // shows again.
        Assert.Equal(resting.Replace("\"\"", "\"At the lake\""), Player.Commands.Show(Maker + "_description"));
        Assert.True(App.Shown(Maker + "_overflow"));
    }

    [Fact]
    public void ThePhoneNumberIsTypedInAFieldOverTheKeyboardAndSaved()
    {
        var token = OpenMyProfile(_server, "nora@myprofile.example.com");

        App.Do("click " + First + "_phoneNumber", "selected");
        PlayerLoopRunner.RunFor(0.2f);
        // Selecting the phone number opens a separate, empty _keyboardInput, 100 px wide from x
        // 490 to 590, in the band over the keyboard.
        Assert.StartsWith("_keyboardInput on screen from (490.00, 768.00) to (590.00, 868.00) [input: \"\"]", Player.Commands.Show(First + "_keyboardInput"));

        App.Type(First + "_keyboardInput", "+49 30 1234567");
        Toast("PhoneNumber successfully updated");
        // After saving, the keyboard field is gone and the typed number sits in _phoneNumber.
        Assert.Equal("+49 30 1234567", (string)Me(_server, token)["phoneNumber"]);
        Assert.False(App.Shown(First + "_keyboardInput"));
        Assert.Contains("_phoneNumber [input: \"+49 30 1234567\"]", Player.Commands.Show(First));
    }

    [Fact]
    public void OnAPhoneWithNoKeyboardDeviceThePhoneNumberFieldStillRisesOverTheKeyboard()
    {
        OpenMyProfile(_server, "olga@myprofile.example.com");
        // Keyboard.current is set to null by reflection to mimic a phone with no keyboard device;
        // finally puts the device back so later tests keep it.
        var current = typeof(UnityEngine.InputSystem.Keyboard).GetProperty("current");
        var keyboard = current.GetValue(null);
        current.SetValue(null, null);
        try
        {
            App.Do("click " + First + "_phoneNumber", "selected");
            PlayerLoopRunner.RunFor(0.2f);
            Assert.StartsWith("_keyboardInput on screen from (490.00, 768.00) to (590.00, 868.00)", Player.Commands.Show(First + "_keyboardInput"));
        }
        finally
        {
            current.SetValue(null, keyboard);
        }
    }

    [Fact]
    public void MyVideoPausesWhenAnotherUsersProfileOpensOverMyPage()
    {
        // Otto gets a server account and id from his own sign-in; Pia then opens her profile in
        // the app.
        var otto = (int)Me(_server, App.SignedIn(_server, "otto@myprofile.example.com").AuthData.Token)["id"];
        OpenMyProfile(_server, "pia@myprofile.example.com");
        // A 3-second header is within the limit, so the uploader plays it.
        App.Do("pick " + Video("clip.mp4", 3), "picked 1");
        App.Click(Uploader + "_uploadingButtonInsideView");
        App.RunUntil(() => Player.Commands.Show(Uploader).Contains(", playing]"));
        App.Click(Uploader + "_viewResizer/_profileMainMediaSaveButton");
        Toast("Saved");
        App.RunUntil(() => Player.Commands.Show(First + "_mainMediaView").Contains(", playing]"));

        // Opening Otto's profile through AppManager puts the other profile page over Pia's and
        // makes it current.
        AppManager.Instance.OpenProfile(new Data.ProfileShortData { id = otto, name = "otto" }, null);
        App.RunUntil(() => App.Shown("Canvas/OtherProfile(Clone)/_firstView"));
        // global:: reaches the Page enum, since this class's Page constant hides it inside the
        // class.
        Assert.Equal(global::Page.OtherProfile, RuntimeData.CurrentPage);
        Assert.Contains(", paused]", Player.Commands.Show(First + "_mainMediaView"));
    }
}
