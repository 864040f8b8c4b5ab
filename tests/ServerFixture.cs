using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the server stand-in (stubs/Backend, built with the solution) on a free loopback port and
/// points the app's Hosts setting at it.
/// </summary>
public sealed class ServerFixture : IDisposable
{
    private readonly Process _server;
    private readonly List<string> _log = new List<string>();
    public string Url { get; }

    public ServerFixture()
    {
        var root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        var dll = Path.Combine(root, "stubs/Backend/bin/Debug/net10.0/Backend.dll");
        _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls http://127.0.0.1:0")
        {
            UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
        });
        var listening = new ManualResetEventSlim();
        string url = null;
        _server.OutputDataReceived += (_, e) =>
        {
            if (e.Data == null) return;
            lock (_log) _log.Add(e.Data);
            var match = Regex.Match(e.Data, @"Now listening on: (http://\S+)");
            if (match.Success) { url = match.Groups[1].Value; listening.Set(); }
        };
        _server.BeginOutputReadLine();
        _server.BeginErrorReadLine();
        Assert.True(listening.Wait(TimeSpan.FromSeconds(60)), "the server stand-in did not start");
        Url = url;
        Hosts.Server = url;
        PlayerLoopRunner.Install();
    }

    /// <summary>
    /// The last code the server "sent" to this login (it writes codes to its log).
    /// </summary>
    public string CodeFor(string login)
    {
        // The log arrives a little after the answer.
        Match code = null;
        for (var tries = 0; tries < 100 && code == null; tries++, Thread.Sleep(50))
            lock (_log)
                code = _log.Select(l => Regex.Match(l, $@"code for {Regex.Escape(login)}: (\d+)")).LastOrDefault(m => m.Success);
        return code.Groups[1].Value;
    }

    /// <summary>
    /// The lines the server has logged so far that contain the text.
    /// </summary>
    public List<string> Logged(string text)
    {
        lock (_log)
            return _log.Where(l => l.Contains(text)).ToList();
    }

    public string Post(string path, params (string key, string value)[] form)
    {
        using var client = new HttpClient();
        var content = new FormUrlEncodedContent(form.Select(f => new KeyValuePair<string, string>(f.key, f.value)));
        var response = client.PostAsync(Url + path, content).Result;
        return response.Content.ReadAsStringAsync().Result;
    }

    public void Dispose()
    {
        if (!_server.HasExited) _server.Kill();
    }
}

[CollectionDefinition("Server")]
public class ServerCollection : ICollectionFixture<ServerFixture> { }
