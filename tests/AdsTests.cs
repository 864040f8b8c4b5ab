using System.IO;
using System.Linq;
using Data;
using UnityEngine;
using Xunit;

[Collection("Server")]
public class AdsTests
{
    private const string Maker = "Canvas/AdvertisementMaker(Clone)/";
    private const string Uploader = Maker + "_mediaUploader/";
    private readonly ServerFixture _server;

    public AdsTests(ServerFixture server)
    {
        _server = server;
        PlayerLoopRunner.Reset();
        Application.logMessageReceived += (c, st, t) => { if (t != LogType.Log) File.AppendAllText("/tmp/h2/log.txt", t + " " + c + "\n" + st + "\n"); };
    }

    /// <summary>
    /// Two images and a short video, made for the run.
    /// </summary>
    public static string[] Media()
    {
        var dir = Path.Combine(Path.GetTempPath(), "ads-tests");
        Directory.CreateDirectory(dir);
        var red = Path.Combine(dir, "red.png");
        var blue = Path.Combine(dir, "blue.png");
        var clip = Path.Combine(dir, "clip.mp4");
        File.WriteAllBytes(red, Png(640, 480, new Color32(255, 0, 0, 255)));
        File.WriteAllBytes(blue, Png(300, 400, new Color32(0, 0, 255, 255)));
        File.Copy("/tmp/h2/clip.mp4", clip, true);
        return new[] { red, blue, clip };
    }

    private static byte[] Png(int width, int height, Color32 color)
    {
        var texture = new Texture2D(width, height);
        texture.SetPixels32(Enumerable.Repeat(color, width * height).ToArray());
        return texture.EncodeToPNG();
    }

    [Fact]
    public void AnAdIsMadeFromPickedMediaAndPublishedForReview()
    {
        App.Start(App.SignedIn(_server, "ads1@example.com"));
        App.RunUntil(() => RuntimeData.MyProfileData.name == "ads1");
        App.Click(App.Menu + "_adMakerButton");
        App.RunUntil(() => App.Shown(Uploader));
        Assert.Equal("0/15", App.Text(Uploader + "_uploadedMediasCount"));

        App.Do("pick " + string.Join(" ", Media()), "picked 3");
        App.Click(Uploader + "_uploadingButtonInsideView");
        App.RunUntil(() => App.Text(Uploader + "_uploadedMediasCount") == "3/15");
        App.Type(Uploader + "_title", "Bike");
        App.Type(Uploader + "_price", "120");
        Assert.Equal("$ 120", Player.Commands.Find(Uploader + "_price").GetComponent<TMPro.TMP_InputField>().text);
        App.Click(Uploader + "_albomPoolingView/_mask/_content/red.png");
        App.Type(Uploader + "_title", "Red");
        App.Type(Uploader + "_description", "A red one");
        App.Type(Uploader + "_link", "https://example.com");
        App.Click(Uploader + "Next");
        PlayerLoopRunner.RunFor(0.5f);
        App.Do("drag " + Maker + "_timeSeterView/_timer -300", "dragged");
        PlayerLoopRunner.RunFor(2);
        File.WriteAllText("/tmp/h2/show.txt", Player.Commands.Show("Canvas"));
        App.Click(Maker + "_timeSeterView/Next");
        PlayerLoopRunner.RunFor(1);
        File.AppendAllText("/tmp/h2/show.txt", Player.Commands.Show("Canvas"));
    }
}
