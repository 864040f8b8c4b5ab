using System.IO;
using System.Linq;
using Data;
using SFB;
using UnityEngine;
using Xunit;

[Collection("Server")]
public class AdsTests
{
    private const string Maker = "Canvas/AdvertisementMaker(Clone)/";
    private readonly ServerFixture _server;

    public AdsTests(ServerFixture server)
    {
        _server = server;
        PlayerLoopRunner.Reset();
        Application.logMessageReceived += (c, st, t) => { if (t != LogType.Log) File.AppendAllText("/tmp/h2/log.txt", t + " " + c + "\n" + st + "\n"); };
    }

    [Fact]
    public void AnAdIsMadeFromPickedMediaAndPublishedForReview()
    {
        App.Start(App.SignedIn(_server, "ads1@example.com"));
        App.RunUntil(() => RuntimeData.MyProfileData.name == "ads1");
        App.Click(App.Menu + "_adMakerButton");
        App.RunUntil(() => App.Shown(Maker + "_mediaUploader"));
        StandaloneFileBrowser.PathsToPick = new[] { "/tmp/h2/red.png", "/tmp/h2/blue.png", "/tmp/h2/clip.mp4" };
        App.Click(Maker + "_mediaUploader/_viewResizer/_areaView/_uploadingButtonInsideView");
        PlayerLoopRunner.RunFor(3);
        App.Type(Maker + "_mediaUploader/_title", "Bike");
        App.Type(Maker + "_mediaUploader/_price", "120");
        App.Click(Maker + "_mediaUploader/_albomPoolingView/_mask/_content/red.png");
        App.Type(Maker + "_mediaUploader/_title", "Red");
        App.Type(Maker + "_mediaUploader/_description", "A red one");
        App.Type(Maker + "_mediaUploader/_link", "https://example.com");
        File.WriteAllText("/tmp/h2/show.txt", Player.Commands.Show("Canvas"));
        App.Click(Maker + "_mediaUploader/Next");
        PlayerLoopRunner.RunFor(1);
        var dial = Object.FindObjectOfType<UI.CircularTimer>();
        var e = new UnityEngine.EventSystems.PointerEventData(null) { delta = new Vector2(-30, 0) };
        dial.OnPointerDown(e);
        for (int i = 0; i < 10; i++) { dial.OnDrag(e); PlayerLoopRunner.RunFor(0.05f); }
        dial.OnPointerUp(new UnityEngine.EventSystems.PointerEventData(null));
        PlayerLoopRunner.RunFor(2);
        File.AppendAllText("/tmp/h2/show.txt", Player.Commands.Show("Canvas"));
        App.Click(Maker + "_timeSeterView/Next");
        PlayerLoopRunner.RunFor(1);
        File.AppendAllText("/tmp/h2/show.txt", Player.Commands.Show("Canvas"));
    }
}
