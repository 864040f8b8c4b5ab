// Stand-in for the app's backend (written from the app's callers in src/: RequestManager, Request/*,
// Register, Loginer, ForgotPasswordViewController, ChangePasswordViewController) and for the outside
// services it calls (ipify, ipinfo, flagsapi). Routes only; data and JSON shapes are in Store.cs.
// Start: dotnet run --project stubs/Backend -- --urls http://127.0.0.1:5080
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using Backend;
using Microsoft.AspNetCore.Http.Features;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null); // names as written
builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = null);                        // videos
builder.Services.Configure<FormOptions>(o => o.MultipartBodyLengthLimit = long.MaxValue);
var app = builder.Build();

var S = new Store();
var gate = new SemaphoreSlim(1);
// One request at a time: the store is plain collections.
app.Use(async (c, next) => { await gate.WaitAsync(); try { S.Tick(); await next(); } finally { gate.Release(); } });

// ---------- helpers ----------
IResult Invalid(string field, string msg) =>
    Results.Json(new { message = msg, errors = new Dictionary<string, string[]> { [field] = new[] { msg } } }, statusCode: 422);
IResult Unauth() => Results.Json(new { message = "Unauthenticated." }, statusCode: 401);
IResult NotFound(string what) => Results.Json(new { message = $"{what} not found." }, statusCode: 404);
string B(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}";
string? V(IFormCollection f, string k) => f.TryGetValue(k, out var v) && !string.IsNullOrEmpty(v.ToString()) ? v.ToString() : null;
int? I(IFormCollection f, string k) => int.TryParse(V(f, k), out var n) ? n : null;
float F(string? s) => float.TryParse(s?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var x) ? x : 0;
int[]? Ids(IFormCollection f) { try { return JsonSerializer.Deserialize<int[]>(V(f, "ids") ?? ""); } catch { return null; } }
bool IsLogin(string s) => Regex.IsMatch(s, @"^[^@\s]+@[^@\s]+\.[^@\s]+$") || Regex.IsMatch(s, @"^\+?[0-9]{7,15}$");
async Task<IFormCollection> Form(HttpContext c) => c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : FormCollection.Empty;
// G: guest allowed (user may be null); U: a user with a valid bearer token is required.
Func<HttpContext, Task<IResult>> G(Func<HttpContext, User?, IFormCollection, IResult> h) => async c => h(c, S.Me(c), await Form(c));
Func<HttpContext, Task<IResult>> U(Func<HttpContext, User, IFormCollection, IResult> h) =>
    async c => S.Me(c) is { } u ? h(c, u, await Form(c)) : Unauth();

// Media from index-aligned multipart arrays (files[], rotations[], titles[], descriptions[], prices[]).
List<Media> NewMedias(IFormCollection f, string kind, string files, string rots, string titles, string descs, string? prices = null)
{
    var list = new List<Media>();
    var fl = f.Files.GetFiles(files);
    string? At(string? key, int i) => key != null && f.TryGetValue(key, out var v) && i < v.Count ? v[i] : null;
    for (int i = 0; i < fl.Count; i++)
    {
        var m = S.Save(fl[i], kind);
        m.Rotation = F(At(rots, i)); m.Title = At(titles, i); m.Description = At(descs, i);
        if (prices != null) m.Price = At(prices, i) is { } p ? F(p) : -1;
        list.Add(m);
    }
    return list;
}

string SendCode(Pending p)
{
    var token = Store.NewToken();
    S.Pendings[token] = p;
    Console.WriteLine($"[code] {(p.UserId is null ? "sign-up" : "password recovery")} code for {p.Login}: {p.Code}");
    return token;
}

// ---------- auth ----------
app.MapPost("/api/auth/login", G((c, _, f) =>
{
    var login = V(f, "email_or_phone"); var pw = V(f, "password");
    if (login is null) return Invalid("email_or_phone", "The email or phone field is required.");
    if (pw is null) return Invalid("password", "The password field is required.");
    var u = S.FindLogin(login);
    if (u is null || !Store.Check(u, pw)) return Results.Json(new { message = "These credentials do not match our records." }, statusCode: 401);
    return Results.Json(new { token = S.Issue(u), token_type = "Bearer" });
}));

app.MapPost("/api/auth/login/check", G((c, _, f) => V(f, "email_or_phone") is { } login
    ? Results.Text(S.FindLogin(login) is null ? "true" : "false")
    : Invalid("email_or_phone", "The email or phone field is required.")));

app.MapPost("/api/auth/register", G((c, _, f) =>
{
    var login = V(f, "email_or_phone"); var pw = V(f, "password");
    if (login is null) return Invalid("email_or_phone", "The email or phone field is required.");
    if (!IsLogin(login.Trim())) return Invalid("email_or_phone", "The email or phone format is invalid.");
    if (S.FindLogin(login) != null) return Invalid("email_or_phone", "The email or phone has already been taken.");
    if (pw is null) return Invalid("password", "The password field is required.");
    if (pw.Length < 8) return Invalid("password", "The password field must be at least 8 characters.");
    var (hash, salt) = Store.HashPassword(pw);
    var token = SendCode(new Pending { Login = Store.Normalize(login), Hash = hash, Salt = salt, Code = Store.NewCode() });
    return Results.Json(new { Success = true, Data = new { Token = token } });
}));

// The code check of both flows: the verification token + the code sent -> a session bearer token.
var verify = G((c, _, f) =>
{
    var token = V(f, "token"); var code = V(f, "code");
    if (token is null || !S.Pendings.TryGetValue(token, out var p)) return Invalid("token", "The verification token is invalid.");
    if (code is null) return Invalid("code", "The code field is required.");
    if (code.Trim() != p.Code) return Invalid("code", "The code is incorrect.");
    User? u;
    if (p.UserId is int id) u = S.Users.GetValueOrDefault(id);
    else
    {
        if (S.FindLogin(p.Login) != null) return Invalid("email_or_phone", "The email or phone has already been taken.");
        u = new User { Id = S.NextId(), Login = p.Login, Hash = p.Hash!, Salt = p.Salt! };
        if (p.Login.Contains('@')) u.Email = p.Login; else u.Phone = p.Login;
        u.Name = p.Login.Split('@')[0];
        S.Users[u.Id] = u;
    }
    S.Pendings.Remove(token);
    if (u is null) return NotFound("User");
    return Results.Json(new { Success = true, Data = new { Token = S.Issue(u) } });
});
app.MapPost("/api/auth/register/verify", verify);
app.MapPost("/api/auth/password/verify", verify);

app.MapPost("/api/auth/password/forgot", G((c, _, f) =>
{
    var login = V(f, "email_or_phone");
    if (login is null) return Invalid("email_or_phone", "The email or phone field is required.");
    if (S.FindLogin(login) is not { } u) return Invalid("email_or_phone", "The selected email or phone is invalid.");
    var token = SendCode(new Pending { Login = u.Login, UserId = u.Id, Code = Store.NewCode() });
    return Results.Json(new { Success = true, Data = new { Token = token } });
}));

app.MapPost("/api/auth/password/update", U((c, u, f) =>
{
    var pw = V(f, "password");
    if (pw is null) return Invalid("password", "The password field is required.");
    if (pw.Length < 8) return Invalid("password", "The password field must be at least 8 characters.");
    if (V(f, "password_confirmation") != pw) return Invalid("password", "The password field confirmation does not match.");
    (u.Hash, u.Salt) = Store.HashPassword(pw);
    return Results.Json(new { message = "Password updated." });
}));

// ---------- users ----------
app.MapGet("/api/users/profile/me", U((c, u, f) => Results.Json(S.MyProfile(u, B(c)))));

app.MapGet("/api/users/profile/other/{id:int}", (HttpContext c, int id) =>
{
    var me = S.Me(c);
    if (!S.Users.TryGetValue(id, out var u)) return NotFound("User");
    if (me?.Id != u.Id) u.Views++;
    return Results.Json(S.OtherProfile(u, B(c)));
});

app.MapPost("/api/users/profile/update", U((c, u, f) =>
{
    if (f.ContainsKey("name"))
    {
        if (V(f, "name") is not { } n || n.Trim() == "") return Invalid("name", "The name field is required.");
        u.Name = n.Trim();
    }
    else if (f.ContainsKey("bio")) u.Bio = V(f, "bio") ?? "";
    else if (f.ContainsKey("email"))
    {
        var e = V(f, "email");
        if (e != null && !Regex.IsMatch(e, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) return Invalid("email", "The email field must be a valid email address.");
        u.Email = e;
    }
    else if (f.ContainsKey("phone"))
    {
        var p = V(f, "phone");
        if (p != null && !Regex.IsMatch(p, @"^\+?[0-9 ()-]{7,20}$")) return Invalid("phone", "The phone field format is invalid.");
        u.Phone = p;
    }
    else return Invalid("name", "One of name, bio, email or phone is required.");
    return Results.Text("Updated");
}));

app.MapPost("/api/users/media/main", U((c, u, f) =>
{
    if (f.Files.GetFile("file") is not { } file)
    {
        // DeleteUserData(ProfileMainMedia) posts ids here.
        if (Ids(f) is null) return Invalid("file", "The file field is required.");
        S.Drop(u.Main); u.Main = null;
        return Results.Text("Deleted");
    }
    S.Drop(u.Main);
    u.Main = S.Save(file, "ProfileMain");
    u.Main.Rotation = F(V(f, "rotation"));
    return Results.Json(Store.M(u.Main, B(c))["path"]);     // a JSON-quoted URL
}));

app.MapDelete("/api/users/media/main", U((c, u, f) => { S.Drop(u.Main); u.Main = null; return Results.Text("Deleted"); }));

app.MapPost("/api/users/media/add", U((c, u, f) =>
{
    if (f.Files.GetFiles("files[]").Count == 0) return Invalid("files", "The files field is required.");
    var a = new Album { Id = S.NextId(), OwnerId = u.Id };
    a.Medias = NewMedias(f, "Personal", "files[]", "rotations[]", "titles[]", "descriptions[]");
    u.Albums.Add(a);
    return Results.Json(Store.MyAlbum(a, B(c)));
}));

app.MapPost("/api/users/media/update", U((c, u, f) =>
{
    if (I(f, "albomId") is not int aid) return Invalid("albomId", "The albom id field is required.");
    if (u.Albums.FirstOrDefault(a => a.Id == aid) is not { } album) return NotFound("Album");
    int? Key(string k, string prefix) => k.StartsWith(prefix + "[") && int.TryParse(k[(prefix.Length + 1)..^1], out var n) ? n : null;
    var deleted = f["deletedMedias[]"].Select(s => int.TryParse(s, out var n) ? n : 0).ToHashSet();
    foreach (var m in album.Medias.Where(m => deleted.Contains(m.Id))) S.Drop(m);
    album.Medias.RemoveAll(m => deleted.Contains(m.Id));
    foreach (var file in f.Files)
        if (Key(file.Name, "editedFiles") is int id && album.Medias.FirstOrDefault(m => m.Id == id) is { } m)
        {
            S.Drop(m);
            var n = S.Save(file, "Personal");
            (m.File, m.Type) = (n.File, n.Type);
        }
    foreach (var (k, v) in f)
    {
        if (Key(k, "editedTitles") is int t && album.Medias.FirstOrDefault(m => m.Id == t) is { } mt) mt.Title = v.ToString();
        if (Key(k, "editedDescriptions") is int d && album.Medias.FirstOrDefault(m => m.Id == d) is { } md) md.Description = v.ToString();
    }
    var added = NewMedias(f, "Personal", "newFiles[]", "newRotations[]", "newTitles[]", "newDescriptions[]");
    album.Medias.AddRange(added);
    // New media first, in upload order (the app copies their ids/paths by index), then the others.
    return Results.Json(added.Concat(album.Medias.Except(added)).Select(m => Store.M(m, B(c))));
}));

app.MapPost("/api/users/media/album/delete", U((c, u, f) =>
{
    if (Ids(f) is not { } ids) return Invalid("ids", "The ids field must be a JSON array.");
    foreach (var a in u.Albums.Where(a => ids.Contains(a.Id))) S.Drop(a);
    u.Albums.RemoveAll(a => ids.Contains(a.Id));
    return Results.Text("Deleted");
}));

// DeleteUserData(AlbomMedia) posts to the bare base URL: deletes single media of the user's albums.
app.MapPost("/api/", U((c, u, f) =>
{
    if (Ids(f) is not { } ids) return Invalid("ids", "The ids field must be a JSON array.");
    foreach (var a in u.Albums) { foreach (var m in a.Medias.Where(m => ids.Contains(m.Id))) S.Drop(m); a.Medias.RemoveAll(m => ids.Contains(m.Id)); }
    return Results.Text("Deleted");
}));

app.MapPost("/api/users/views/update", G((c, me, f) =>
{
    if (I(f, "id") is not int id) return Invalid("id", "The id field is required.");
    var a = S.Users.Values.SelectMany(u => u.Albums).FirstOrDefault(a => a.Id == id);
    if (a is null) return NotFound("Album");
    if (me?.Id != a.OwnerId) a.Views++;
    return Results.Text(a.Views.ToString());
}));

app.MapPost("/api/users/activity", G((c, me, f) =>
{
    var action = V(f, "action");
    if (action is null) return Invalid("action", "The action field is required.");
    if (me != null) { me.LastAction = action; me.LastSeen = DateTime.UtcNow; }
    S.Log.Add((me?.Id, "activity", null, action, DateTime.UtcNow));
    Console.WriteLine($"[activity] {(me is null ? "guest" : "user " + me.Id)}: {action}");
    return Results.Text("OK");
}));

app.MapPost("/api/users/location", async (HttpContext c) =>
{
    if (S.Me(c) is not { } u) return Unauth();
    try { u.Location = await c.Request.ReadFromJsonAsync<Location>(); }
    catch (Exception) { return Invalid("iso", "The body must be a JSON location."); }
    return Results.Text("OK");
});

// PasswordChanger reads errors from a 2xx body keyed oldPassword / newPassword (see the report).
app.MapPost("/api/users/password/update", U((c, u, f) =>
{
    var old = V(f, "oldPassword"); var pw = V(f, "newPassword");
    if (old is null || !Store.Check(u, old)) return Results.Json(new { oldPassword = "The old password is incorrect." });
    if (pw is null || pw.Length < 8) return Results.Json(new { newPassword = "The new password must be at least 8 characters." });
    (u.Hash, u.Salt) = Store.HashPassword(pw);
    return Results.Json(new { message = "Password updated." });
}));

app.MapPost("/api/users/delete", U((c, u, f) =>
{
    if (V(f, "password") is not { } pw) return Invalid("password", "The password field is required.");
    if (!Store.Check(u, pw)) return Invalid("password", "The password is incorrect.");
    S.DeleteUser(u);
    return Results.Text("Deleted");
}));

app.MapPost("/api/users/block-user", U((c, u, f) =>
{
    if (I(f, "blocked_id") is not int id) return Invalid("blocked_id", "The blocked id field is required.");
    if (!S.Users.ContainsKey(id)) return NotFound("User");
    if (id == u.Id) return Invalid("blocked_id", "You cannot block yourself.");
    u.Blocked[id] = V(f, "reason");
    S.Log.Add((u.Id, "block", id, V(f, "reason"), DateTime.UtcNow));
    return Results.Text("Blocked");
}));

app.MapDelete("/api/users/unblock-user/{id:int}", (HttpContext c, int id) =>
    S.Me(c) is not { } u ? Unauth() : u.Blocked.Remove(id) ? Results.Text("Unblocked") : NotFound("Blocked user"));

app.MapGet("/api/users/blocked-users", U((c, u, f) =>
    Results.Json(u.Blocked.Keys.Where(S.Users.ContainsKey).Select(id => Store.Short(S.Users[id], B(c))))));

app.MapPost("/api/users/posts/save", U((c, u, f) =>
{
    if (I(f, "adId") is not int id) return Invalid("adId", "The ad id field is required.");
    if (!S.Ads.ContainsKey(id)) return NotFound("Advertisement");
    if (!u.Saved.Contains(id)) u.Saved.Add(id);
    return Results.Text("Saved");
}));

app.MapPost("/api/users/posts/remove", U((c, u, f) =>
{
    if (Ids(f) is not { } ids) return Invalid("ids", "The ids field must be a JSON array.");
    u.Saved.RemoveAll(ids.Contains);
    return Results.Text("Removed");
}));

// ---------- posts ----------
app.MapPost("/api/posts/add", U((c, u, f) =>
{
    if (I(f, "duration") is not int dur || dur < 1) return Invalid("duration", "The duration field must be at least 1.");
    if (f.Files.GetFiles("files[]").Count == 0) return Invalid("files", "The files field is required.");
    var ad = new Ad { Id = S.NextId(), OwnerId = u.Id, Link = V(f, "link") ?? "", Duration = dur };
    ad.ExpendDate = Store.DaysFromNow(dur);
    ad.Medias = NewMedias(f, "Ad", "files[]", "rotations[]", "titles[]", "descriptions[]", "prices[]");
    S.Ads[ad.Id] = ad;
    Console.WriteLine($"[review] ad {ad.Id} by user {u.Id} is waiting for review: POST /admin/posts/{ad.Id}/status");
    return Results.Json(Store.MyAd(ad, B(c)));
}));

app.MapPost("/api/posts/list", async (HttpContext c) =>
{
    var me = S.Me(c);
    JsonElement q;
    try { q = (await JsonDocument.ParseAsync(c.Request.Body)).RootElement; } catch (Exception) { q = default; }
    bool Has(string k, JsonValueKind kind) => q.ValueKind == JsonValueKind.Object && q.TryGetProperty(k, out var v) && v.ValueKind == kind;
    var ads = S.Ads.Values.Where(a => a.Status == AdStatus.Active && S.Users.ContainsKey(a.OwnerId)
                                      && (me is null || !me.Blocked.ContainsKey(a.OwnerId))).OrderByDescending(a => a.Id);
    if (!Has("large", JsonValueKind.True)) return Results.Json(ads.Select(a => S.Feed(a, B(c))));
    int offset = Has("offset", JsonValueKind.Number) ? q.GetProperty("offset").GetInt32() : 0;
    int count = Has("count", JsonValueKind.Number) ? q.GetProperty("count").GetInt32() : int.MaxValue;
    return Results.Json(ads.Skip(offset).Take(count).Select(a =>
    {
        var d = S.Feed(a, B(c));
        d["duration"] = (float)(a.ExpendDate - DateTime.UtcNow).TotalMinutes;  // minutes left
        return d;
    }));
});

Ad? MyAdOf(User u, IFormCollection f) => I(f, "adId") is int id && S.Ads.TryGetValue(id, out var ad) && ad.OwnerId == u.Id ? ad : null;

app.MapPost("/api/posts/status/update", U((c, u, f) =>
{
    if (I(f, "adId") is null) return Invalid("adId", "The ad id field is required.");
    if (MyAdOf(u, f) is not { } ad) return NotFound("Advertisement");
    switch (V(f, "status"))
    {
        case nameof(AdStatus.Active):
            if (ad.Status is AdStatus.InReview or AdStatus.Rejected) return Invalid("status", "The advertisement has not been approved.");
            if (I(f, "duration") is not int dur || dur < 1) return Invalid("duration", "The duration field must be at least 1.");
            ad.Duration = dur; ad.Status = AdStatus.Active;
            ad.ExpendDate = Store.DaysFromNow(dur);
            return Results.Json(ad.ExpendDate);
        case nameof(AdStatus.Stoped):
            if (ad.Status is not (AdStatus.Active or AdStatus.Stoped)) return Invalid("status", "Only an active advertisement can be stopped.");
            ad.Status = AdStatus.Stoped;
            return Results.Text("Stoped");
        default: return Invalid("status", "The selected status is invalid.");
    }
}));

app.MapPost("/api/posts/status-info", U((c, u, f) =>
    MyAdOf(u, f) is { } ad ? Results.Text(ad.Reason ?? "") : NotFound("Advertisement")));

// AdMaker's edit: as users/media/update for albums, with the link and prices.
app.MapPost("/api/posts/update", U((c, u, f) =>
{
    if (I(f, "adId") is null) return Invalid("adId", "The ad id field is required.");
    if (MyAdOf(u, f) is not { } ad) return NotFound("Advertisement");
    int? Key(string k, string prefix) => k.StartsWith(prefix + "[") && int.TryParse(k[(prefix.Length + 1)..^1], out var n) ? n : null;
    var deleted = f["deletedMedias[]"].Select(s => int.TryParse(s, out var n) ? n : 0).ToHashSet();
    foreach (var m in ad.Medias.Where(m => deleted.Contains(m.Id))) S.Drop(m);
    ad.Medias.RemoveAll(m => deleted.Contains(m.Id));
    foreach (var file in f.Files)
        if (Key(file.Name, "editedFiles") is int id && ad.Medias.FirstOrDefault(m => m.Id == id) is { } m)
        {
            S.Drop(m);
            var n = S.Save(file, "Ad");
            (m.File, m.Type) = (n.File, n.Type);
        }
    foreach (var (k, v) in f)
        if (ad.Medias.FirstOrDefault(m => m.Id == (Key(k, "editedTitles") ?? Key(k, "editedDescriptions") ?? Key(k, "editedPrices"))) is { } m)
        {
            if (k.StartsWith("editedTitles")) m.Title = v.ToString();
            else if (k.StartsWith("editedDescriptions")) m.Description = v.ToString();
            else m.Price = F(v.ToString());
        }
    ad.Link = V(f, "link") ?? "";
    var added = NewMedias(f, "Ad", "newFiles[]", "newRotations[]", "newTitles[]", "newDescriptions[]", "newPrices[]");
    ad.Medias.AddRange(added);
    return Results.Json(added.Concat(ad.Medias.Except(added)).Select(m => Store.M(m, B(c))));
}));

app.MapPost("/api/posts/delete", U((c, u, f) =>
{
    if (Ids(f) is not { } ids) return Invalid("ids", "The ids field must be a JSON array.");
    foreach (var ad in S.AdsOf(u).Where(a => ids.Contains(a.Id)).ToList()) S.DeleteAd(ad);
    return Results.Text("Deleted");
}));

app.MapPost("/api/posts/views/update", G((c, me, f) =>
{
    if (I(f, "adId") is not int id) return Invalid("adId", "The ad id field is required.");
    if (!S.Ads.TryGetValue(id, out var ad)) return NotFound("Advertisement");
    Console.WriteLine($"[view] ad {id} by {(me is null ? "guest" : "user " + me.Id)}");
    if (me?.Id != ad.OwnerId) ad.Views++;
    return Results.Text(ad.Views.ToString());
}));

app.MapPost("/api/posts/report-post", U((c, u, f) =>
{
    if (I(f, "post_id") is not int id) return Invalid("post_id", "The post id field is required.");
    if (!S.Ads.ContainsKey(id)) return NotFound("Advertisement");
    S.Log.Add((u.Id, "report-post", id, V(f, "reason"), DateTime.UtcNow));
    Console.WriteLine($"[report] post {id}: {V(f, "reason")}");
    return Results.Text("Reported");
}));

// ---------- reports, options ----------
app.MapPost("/api/reports/add", G((c, me, f) =>
{
    if (V(f, "content") is not { } text) return Invalid("content", "The content field is required.");
    S.Log.Add((me?.Id, "report", null, text, DateTime.UtcNow));
    return Results.Text("Sent");
}));

// The app shows each option's value on its toggle and sends it back as the reason.
app.MapPost("/api/text-options", G((c, _, f) => V(f, "group") switch
{
    "report_post" => Results.Json(new[] { "Spam", "Fraud or scam", "Inappropriate content", "Other" }.Select(v => new { value = v, label = v })),
    "block_user" => Results.Json(new[] { "Harassment", "Spam", "Fake profile", "Other" }.Select(v => new { value = v, label = v })),
    _ => Invalid("group", "The selected group is invalid."),
}));

// ---------- uploaded files ----------
app.MapGet("/media/{name}", (string name) =>
    S.Files.TryGetValue(name, out var bytes) ? Results.Bytes(bytes, Store.ContentType(name)) : Results.NotFound());

// ---------- outside services ----------
IResult Ipify(HttpContext c)
{
    // The public ipify service answers with the caller's public address as seen from the internet.
    // This stub answers with the socket's remote address, so a client on the same machine or
    // network gets its loopback or local address.
    var ip = c.Connection.RemoteIpAddress;
    if (ip is { IsIPv4MappedToIPv6: true }) ip = ip.MapToIPv4();
    return Results.Text(ip?.ToString() ?? "");
}
app.MapGet("/ipify/", Ipify);   // also matches /ipify
// Real ipinfo looks up any public address, and its JSON has more fields, such as loc, org and
// timezone. This stub knows only the addresses in Store.IpTable, answers every other one with 404,
// and returns just ip, city, region and country.
app.MapGet("/ipinfo/{ip}/json", (string ip) => Store.IpTable.TryGetValue(ip, out var l)
    ? Results.Json(new { ip, city = l.city, region = l.region, country = l.country })
    : Results.Json(new { status = 404, error = new { title = "Wrong ip", message = "Please provide a valid IP address" } }, statusCode: 404));
// flagsapi returns the flag of the country with the given two-letter code. This stub returns this
// same blank 64 by 64 PNG for every two-letter code, so its images do not tell countries apart.
var flag = Store.BlankPng(64, 64);
app.MapGet("/flagsapi/{code}/flat/64.png", (string code) =>
    Regex.IsMatch(code, "^[A-Za-z]{2}$") ? Results.Bytes(flag, "image/png") : Results.NotFound());

// ---------- operators ----------
app.MapPost("/admin/posts/{id:int}/status", async (HttpContext c, int id) =>
{
    var f = await Form(c);
    if (!S.Ads.TryGetValue(id, out var ad)) return NotFound("Advertisement");
    if (!Enum.TryParse<AdStatus>(V(f, "status"), true, out var st)) return Invalid("status", "The selected status is invalid.");
    ad.Status = st;
    // "minutes" sets a shorter time than the ad's days, e.g. for an ad that is about to expire.
    if (st == AdStatus.Active) ad.ExpendDate = I(f, "minutes") is int min ? Store.DaysFromNow(0).AddMinutes(min) : Store.DaysFromNow(ad.Duration);
    if (st == AdStatus.Rejected) ad.Reason = V(f, "reason") ?? "";
    return Results.Json(Store.MyAd(ad, B(c)));
});

app.Run();
