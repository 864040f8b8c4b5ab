// Stand-in for the app's backend (written from the app's callers in src/): the in-memory data
// (accounts, tokens, media files, albums, ads) and the JSON shapes the app's Data classes parse.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace Backend;

public enum AdStatus { InReview, Active, Stoped, Expended, Rejected }

public class Media
{
    public int Id;
    public string Type = "";          // a MediaType name of the app (AdImage, PersonalVideo, ...)
    public string File = "";          // key in Store.Files, served at /media/{File}
    public float Rotation;
    public string? Title, Description;
    public double Price = -1;
    public bool IsVideo => Type.EndsWith("Video");
}

public class Album
{
    public int Id, OwnerId, Views;
    public List<Media> Medias = new();
}

public class Ad : Album
{
    public string Link = "";
    public int Duration;              // days
    public AdStatus Status = AdStatus.InReview;
    public DateTime ExpendDate;
    public string? Reason;            // why it was rejected
}

public record Location(string? city, string? region, string? country, string? iso);

public class User
{
    public int Id;
    public string Login = "", Hash = "", Salt = "";
    public string? Name, Bio, Email, Phone;
    public float Karma;
    public int Views;
    public Media? Main;
    public List<Album> Albums = new();
    public List<int> Saved = new();
    public Dictionary<int, string?> Blocked = new();   // blocked user id -> reason
    public Location? Location;
    public string? LastAction;
    public DateTime LastSeen;
}

/// <summary>A code sent by "email or SMS": a sign-up (Login/Hash/Salt set) or a recovery (UserId set).</summary>
public class Pending
{
    public string Login = "", Code = "";
    public string? Hash, Salt;
    public int? UserId;
}

public class Store
{
    public readonly Dictionary<int, User> Users = new();
    public readonly Dictionary<int, Ad> Ads = new();
    public readonly Dictionary<string, int> Tokens = new();       // bearer token -> user id
    public readonly Dictionary<string, Pending> Pendings = new(); // verification token -> pending
    public readonly Dictionary<string, byte[]> Files = new();
    public readonly List<(int? user, string kind, int? target, string? text, DateTime at)> Log = new(); // reports, activity
    int _next;
    public int NextId() => ++_next;

    static readonly string[] VideoExt = { ".mp4", ".mov", ".m4v", ".avi", ".webm", ".mkv", ".3gp" };
    public static string Normalize(string login) => login.Contains('@') ? login.Trim().ToLowerInvariant() : login.Trim();
    public static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
    public static DateTime DaysFromNow(int days)
    {
        var now = DateTime.UtcNow;
        return new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc).AddDays(days);
    }
    public static string NewCode() => RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");

    public static (string hash, string salt) HashPassword(string password)
    {
        var salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
        return (Hash(password, salt), salt);
    }
    static string Hash(string password, string salt) => Convert.ToBase64String(
        Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromBase64String(salt), 10000, HashAlgorithmName.SHA256, 32));
    public static bool Check(User u, string password) => Hash(password, u.Salt) == u.Hash;

    public User? FindLogin(string login) => Users.Values.FirstOrDefault(u => u.Login == Normalize(login));

    public User? Me(HttpContext c)
    {
        var h = c.Request.Headers.Authorization.ToString();
        if (!h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
        return Tokens.TryGetValue(h[7..].Trim(), out var id) && Users.TryGetValue(id, out var u) ? u : null;
    }

    public string Issue(User u) { var t = NewToken(); Tokens[t] = u.Id; return t; }

    /// <summary>Active ads whose time is over become Expended.</summary>
    public void Tick()
    {
        foreach (var ad in Ads.Values)
            if (ad.Status == AdStatus.Active && ad.ExpendDate <= DateTime.UtcNow) ad.Status = AdStatus.Expended;
    }

    /// <summary>Keeps an uploaded file; the media type (kind + Image/Video) follows its extension.</summary>
    public Media Save(IFormFile file, string kind)
    {
        var ext = Path.GetExtension(file.FileName).ToLowerInvariant();
        var m = new Media { Id = NextId() };
        m.File = $"{m.Id}{(ext == "" ? ".bin" : ext)}";
        m.Type = kind + (VideoExt.Contains(ext) ? "Video" : "Image");
        using var ms = new MemoryStream();
        file.CopyTo(ms);
        Files[m.File] = ms.ToArray();
        return m;
    }

    public void Drop(Media? m) { if (m != null) Files.Remove(m.File); }
    public void Drop(Album a) { foreach (var m in a.Medias) Drop(m); }

    public void DeleteAd(Ad ad)
    {
        Drop(ad);
        Ads.Remove(ad.Id);
        foreach (var u in Users.Values) u.Saved.Remove(ad.Id);
    }

    public void DeleteUser(User u)
    {
        foreach (var ad in Ads.Values.Where(a => a.OwnerId == u.Id).ToList()) DeleteAd(ad);
        foreach (var a in u.Albums) Drop(a);
        Drop(u.Main);
        foreach (var t in Tokens.Where(t => t.Value == u.Id).Select(t => t.Key).ToList()) Tokens.Remove(t);
        foreach (var o in Users.Values) o.Blocked.Remove(u.Id);
        Users.Remove(u.Id);
    }

    public IEnumerable<Ad> AdsOf(User u) => Ads.Values.Where(a => a.OwnerId == u.Id).OrderBy(a => a.Id);

    // ---- JSON shapes (field names as in src/Data; media paths are absolute URLs on this server) ----

    public static string ContentType(string file) => Path.GetExtension(file) switch
    {
        ".jpg" or ".jpeg" => "image/jpeg", ".png" => "image/png", ".gif" => "image/gif",
        ".mp4" or ".m4v" => "video/mp4", ".mov" => "video/quicktime", ".webm" => "video/webm",
        _ => "application/octet-stream"
    };

    public static Dictionary<string, object?> M(Media m, string b)
    {
        var d = new Dictionary<string, object?> { ["type"] = m.Type, ["id"] = m.Id, ["path"] = $"{b}/media/{m.File}" };
        if (m.IsVideo) d["rotation"] = m.Rotation;
        if (!m.Type.StartsWith("ProfileMain")) { d["title"] = m.Title; d["description"] = m.Description; }
        if (m.Type.StartsWith("Ad")) d["price"] = m.Price;
        return d;
    }

    public static object PubAd(Ad a, string b) => new
    { id = a.Id, link = a.Link, duration = a.Duration, isAd = true, medias = a.Medias.Select(m => M(m, b)) };

    public static object MyAd(Ad a, string b) => new
    {
        id = a.Id, link = a.Link, duration = a.Duration, isAd = true, views = a.Views,
        status = a.Status.ToString(), expendDate = a.ExpendDate, medias = a.Medias.Select(m => M(m, b))
    };

    public static object MyAlbum(Album a, string b) => new { id = a.Id, views = a.Views, medias = a.Medias.Select(m => M(m, b)) };

    public static object Short(User u, string b) => new { id = u.Id, name = u.Name, karma = u.Karma, mainMedia = u.Main is null ? null : M(u.Main, b) };

    public Dictionary<string, object?> Feed(Ad a, string b) => new()
    {
        ["adAlbomData"] = PubAd(a, b),
        ["profileShortData"] = Short(Users[a.OwnerId], b),
        ["texts"] = a.Medias.Select(m => m.Title).Where(t => !string.IsNullOrEmpty(t)).ToArray(),
    };

    public object MyProfile(User u, string b) => new
    {
        id = u.Id, name = u.Name, bio = u.Bio, karma = u.Karma, views = u.Views, phoneNumber = u.Phone, email = u.Email,
        mainMedia = u.Main is null ? null : M(u.Main, b),
        personalAlboms = u.Albums.Select(a => MyAlbum(a, b)),
        advertisements = AdsOf(u).Select(a => MyAd(a, b)),
        savedAds = u.Saved.Where(Ads.ContainsKey).ToDictionary(id => id, id => Feed(Ads[id], b)),
        blockedUsers = u.Blocked.Keys.Where(Users.ContainsKey).ToDictionary(id => id, id => Short(Users[id], b)),
    };

    public object OtherProfile(User u, string b) => new
    {
        id = u.Id, name = u.Name, bio = u.Bio, karma = u.Karma,
        mainMedia = u.Main is null ? null : M(u.Main, b),
        personalAlboms = u.Albums.Select(a => new { id = a.Id, medias = a.Medias.Select(m => M(m, b)) }),
        advertisements = AdsOf(u).Where(a => a.Status == AdStatus.Active).Select(a => PubAd(a, b)),
    };

    // ---- outside services' data ----

    /// <summary>The IP-location table behind /ipinfo/{ip}/json.</summary>
    public static readonly Dictionary<string, (string city, string region, string country)> IpTable = new()
    {
        ["127.0.0.1"] = ("Berlin", "Berlin", "DE"),
        ["::1"] = ("Berlin", "Berlin", "DE"),
        ["8.8.8.8"] = ("Mountain View", "California", "US"),
        ["1.1.1.1"] = ("Brisbane", "Queensland", "AU"),
        ["77.88.8.8"] = ("Moscow", "Moscow", "RU"),
    };

    /// <summary>A blank (light grey) PNG, built byte by byte: signature, IHDR, IDAT (zlib), IEND.</summary>
    public static byte[] BlankPng(int w, int h)
    {
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        var ihdr = new byte[13];
        BE(ihdr, 0, (uint)w); BE(ihdr, 4, (uint)h);
        ihdr[8] = 8; ihdr[9] = 2;                       // 8 bits, RGB
        Chunk(png, "IHDR", ihdr);
        var raw = new byte[h * (1 + 3 * w)];
        for (int y = 0; y < h; y++) Array.Fill(raw, (byte)0xDD, y * (1 + 3 * w) + 1, 3 * w); // filter byte 0 + pixels
        var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
        Chunk(png, "IDAT", z.ToArray());
        Chunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    static void BE(byte[] a, int at, uint v) { a[at] = (byte)(v >> 24); a[at + 1] = (byte)(v >> 16); a[at + 2] = (byte)(v >> 8); a[at + 3] = (byte)v; }

    static void Chunk(Stream s, string type, byte[] data)
    {
        var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        var n = new byte[4]; BE(n, 0, (uint)data.Length); s.Write(n);
        s.Write(body);
        uint c = 0xFFFFFFFF;
        foreach (var x in body) { c ^= x; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
        BE(n, 0, ~c); s.Write(n);
    }
}
