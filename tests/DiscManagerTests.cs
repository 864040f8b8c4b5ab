/*
 * Saves a filled profile through DiscManager, drops the one in memory, and loads it back to check
 * that the names, the token, the album, the ad and each media's concrete type all survive. It then
 * clears the device and checks that loading fails but still leaves an empty profile behind.
 */
using System;
using System.Collections.Generic;
using Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DiscManagerTests
{
    [Fact]
    public void TheProfileIsKeptOnTheDevice()
    {
        var album = new MyPersonalAlbomData { id = 4, views = 9, medias = new List<MediaData>
        {
            new PersonalImageData("http://host/a.jpg", "sea", "at noon", null),
            new PersonalVideoData { id = 5, path = "http://host/b.mp4", title = "t", description = "d", rotation = 90 }
        } };
        var ad = new MyAdAlbomData { id = 7, link = "http://shop", duration = 3, views = 2, status = AdStatus.Rejected,
            expendDate = new DateTime(2027, 1, 2, 0, 0, 0, DateTimeKind.Utc),
            medias = new List<MediaData> { new AdImageData("http://host/c.jpg", "bike", "red", 12.5f, null) } };
        RuntimeData.MyProfileData = new MyProfileData { id = 3, name = "ann", email = "a@b.c",
            AuthData = new AuthData { Username = "ann", Token = "tok" },
            personalAlboms = { album }, advertisements = { ad } };

        DiscManager.Save();
        // Clearing the profile in memory makes the checks below see only what Load read back from
        // the file.
        RuntimeData.MyProfileData = null;
        Assert.True(DiscManager.Load());

        var loaded = RuntimeData.MyProfileData;
        Assert.Equal(("ann", "a@b.c", "tok"), (loaded.name, loaded.email, loaded.AuthData.Token));
        var loadedAlbum = Assert.Single(loaded.personalAlboms);
        Assert.Equal(9, loadedAlbum.views);
        // The media list must come back as the concrete image and video types, not just the base
        // MediaData.
        var image = Assert.IsType<PersonalImageData>(loadedAlbum.medias[0]);
        Assert.Equal(("http://host/a.jpg", "sea", "at noon"), (image.path, image.title, image.description));
        var video = Assert.IsType<PersonalVideoData>(loadedAlbum.medias[1]);
        Assert.Equal((5, 90f), (video.id, video.rotation));
        var loadedAd = Assert.Single(loaded.advertisements);
        // The loaded date is turned to UTC first, so a date read back as local time still equals
        // the UTC date that was saved.
        Assert.Equal((7, "http://shop", AdStatus.Rejected, ad.expendDate), (loadedAd.id, loadedAd.link, loadedAd.status, loadedAd.expendDate.ToUniversalTime()));
        Assert.Equal(12.5, Assert.IsType<AdImageData>(loadedAd.medias[0]).price);

        DiscManager.ClearData();
        // With nothing saved, Load returns false but sets a fresh profile rather than null.
        Assert.False(DiscManager.Load());
        Assert.Null(RuntimeData.MyProfileData.name);
        Assert.Empty(RuntimeData.MyProfileData.advertisements);
    }
}
