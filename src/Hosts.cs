using System;

/// <summary>
/// The one setting behind the fixed hosts the app calls. When ADBOARD_SERVER (or Server) names a
/// server, e.g. http://127.0.0.1:5080, every fixed URL goes there: the backend's /api/ paths as
/// they are, an outside service's under its name (https://ipinfo.io/x becomes SERVER/ipinfo/x).
/// Unset, each URL keeps the code's own host.
/// </summary>
public static class Hosts
{
    public static string Server = Environment.GetEnvironmentVariable("ADBOARD_SERVER");

    public static string Map(string url)
    {
        if (string.IsNullOrEmpty(Server))
            return url;
        var uri = new Uri(url);
        var labels = uri.Host.Split('.');
        var prefix = uri.AbsolutePath.StartsWith("/api/") ? "" : "/" + labels[labels.Length - 2];
        return Server.TrimEnd('/') + prefix + uri.PathAndQuery;
    }
}
