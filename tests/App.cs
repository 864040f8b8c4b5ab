using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Data;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the program as a user would: started as Player starts it, with the typed commands.
/// </summary>
public static class App
{
    public const string Menu = "Canvas/Menu/_menuItems/";
    public const string PopUp = "PopUps/PopUp/_view/";
    public const string Auth = "AuthCanvas/Authenticator(Clone)/";

    /// <summary>
    /// The exceptions logged since the last start.
    /// </summary>
    public static readonly List<string> Exceptions = new List<string>();

    static App() => Application.logMessageReceived += (message, _, type) => { if (type == LogType.Exception) Exceptions.Add(message); };

    /// <summary>
    /// A fresh start: nothing saved, or the profile given saved on the device.
    /// </summary>
    public static void Start(MyProfileData saved = null, bool firstRunInProcess = false)
    {
        PlayerLoopRunner.Reset();
        Exceptions.Clear();
        DiscManager.ClearData();
        if (saved != null)
        {
            RuntimeData.MyProfileData = saved;
            DiscManager.Save();
        }
        RuntimeData.SetDefault();
        // Guest mode starts by itself only on the first run of the process.
        typeof(AppManager).GetField("_needAutoGuestMode", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, firstRunInProcess);
        StartTests.StartProgram();
    }

    public static MyProfileData SignedIn(ServerFixture server, string login)
    {
        var token = RequestManagerTests.SignUp(server, login, "password1");
        return new MyProfileData { AuthData = new AuthData { Username = login, Password = "password1", Token = token } };
    }

    public static void Do(string command, string expected)
    {
        Assert.Equal(expected, Player.Commands.Run(command, seconds => PlayerLoopRunner.RunFor(seconds)));
    }

    public static void Click(string path) => Do("click " + path, "clicked");
    public static void Type(string path, string text) => Do($"type {path} {text}", "typed");

    public static string Text(string path) => Player.Commands.Find(path).GetComponent<TMP_Text>().text;
    public static bool Shown(string path) => Player.Commands.Find(path)?.activeInHierarchy == true;

    public static void RunUntil(System.Func<bool> condition) => Assert.True(PlayerLoopRunner.RunUntil(condition, 60), "it did not happen");

    /// <summary>
    /// Runs the guest time of the settings in long frames.
    /// </summary>
    public static void PassTheGuestTime()
    {
        var (step, sleep) = (PlayerLoopRunner.FixedStep, PlayerLoopRunner.FixedStepSleepMs);
        (PlayerLoopRunner.FixedStep, PlayerLoopRunner.FixedStepSleepMs) = (Time.maximumDeltaTime, 0);
        PlayerLoopRunner.RunFor(Scriptables.Settings.Instance.GuestModeLimitTime * 60 + 1);
        (PlayerLoopRunner.FixedStep, PlayerLoopRunner.FixedStepSleepMs) = (step, sleep);
    }

    public static string Saved() => File.ReadAllText(Path.Combine(Application.persistentDataPath, "MyProfileData.json"));
}
