// Stand-in for the servers the app talks to: the university's student services (main and "Tec"),
// the app's own backend (ApiAccess), Microsoft Graph (/v1.0/me), the store version look-up and the
// translation service. State lives in memory, seeded from data.json; answers are computed from it.
using System.Buffers.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Stubs.Server;

public class StudentRecord
{
    public JsonObject Card { get; set; }
    public JsonArray Schedules { get; set; } = new();
    public JsonArray AccountsReceivables { get; set; } = new();
}

public class GraphUser
{
    public string DisplayName { get; set; }
    public byte[] Photo { get; set; }
}

public class Notification
{
    public int CampaignId { get; set; }
    public string Title { get; set; }
    public string Message { get; set; }
    public DateTimeOffset NotificationDate { get; set; }
    public bool Viewed { get; set; }
}

public record NewsView(int NewsId, string UserEmailId, bool Status);
public record DeviceToken(string TokenDescriptionId, DateTimeOffset ExpirationDate, int TokenTypeId, bool Active);
public record SentMail(string Sender, JsonNode Message, bool SaveToSentItems);

/// <summary>The server's whole state; lock on it to read or change it while the server runs.</summary>
public class StubState
{
    public string StoreVersion { get; set; }
    public Dictionary<string, GraphUser> Users { get; set; } = new();
    /// <summary>"main" and "tec", each by student e-mail.</summary>
    public Dictionary<string, Dictionary<string, StudentRecord>> Systems { get; set; } = new();
    /// <summary>Teams meeting link by moodle course name.</summary>
    public Dictionary<string, string> Teams { get; set; } = new();
    public JsonArray News { get; set; } = new();
    public Dictionary<string, List<Notification>> Notifications { get; set; } = new();
    public JsonArray Events { get; set; } = new();
    public List<NewsView> NewsViews { get; } = new();
    public List<DeviceToken> DeviceTokens { get; } = new();
    public Dictionary<string, DateTimeOffset> LastLogins { get; } = new(StringComparer.OrdinalIgnoreCase);
    public List<SentMail> SentMails { get; } = new();

    public static StubState Load(string path)
    {
        var s = JsonSerializer.Deserialize<StubState>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web));
        var ic = StringComparer.OrdinalIgnoreCase;
        s.Users = new(s.Users, ic);
        s.Systems = s.Systems.ToDictionary(kv => kv.Key, kv => new Dictionary<string, StudentRecord>(kv.Value, ic), ic);
        s.Notifications = new(s.Notifications, ic);
        return s;
    }
}

public static class StubServer
{
    /// <summary>The state of the server built last.</summary>
    public static StubState State { get; private set; }

    public static void Main(string[] args) => Build(args).Run();

    /// <summary>Builds the server (default http://127.0.0.1:5080, or --urls) with fresh state from data.json.</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            builder.WebHost.UseUrls("http://127.0.0.1:5080");
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var state = State = StubState.Load(Path.Combine(AppContext.BaseDirectory, "data.json"));
        builder.Services.AddSingleton(state);
        var app = builder.Build();
        Map(app, state);
        return app;
    }

    static readonly JsonSerializerOptions relaxed = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    static IResult Json(string json) => Results.Text(json, "application/json; charset=utf-8");

    static void Map(WebApplication app, StubState state)
    {
        // Servicios de estudiantes: mismas rutas en el sistema principal y en el "Tec".
        foreach (var (prefix, system) in new[] { ("", "main"), ("/Tec", "tec") })
        {
            IResult Student(string email, Func<StudentRecord, string> shape)
            {
                lock (state)
                    return state.Systems[system].TryGetValue(email, out var s) ? Json(shape(s)) : Results.NotFound();
            }
            var g = app.MapGroup(prefix + "/api/api/Students");
            g.MapGet("/{email}", (string email) => Student(email, s => "{\"students\":[" + s.Card.ToJsonString(relaxed) + "]}"));
            g.MapGet("/Schedules/{email}", (string email) => Student(email, s => s.Schedules.ToJsonString(relaxed)));
            g.MapGet("/AccountReceivables/{email}", (string email) => Student(email, s => "{\"accountsReceivables\":" + s.AccountsReceivables.ToJsonString(relaxed) + "}"));
        }

        // Backend propio de la app (clientes ApiAccess).
        List<Notification> NotificationsOf(string email) =>
            state.Notifications.TryGetValue(email ?? "", out var list) ? list : new List<Notification>();
        app.MapPost("/api/UserEmailModels/SaveLastLogin", (string email) => { lock (state) state.LastLogins[email] = DateTimeOffset.Now; return Results.Ok(); });
        app.MapGet("/api/UserEmailModels/GetUserNotifications", (string email) =>
        {
            lock (state) return Results.Json(NotificationsOf(email).OrderByDescending(n => n.NotificationDate).ToList());
        });
        app.MapPost("/api/UserEmailModels/PostNotificationManagment", (string email, int campaignId, bool viewed) =>
        {
            lock (state)
            {
                var n = NotificationsOf(email).FirstOrDefault(x => x.CampaignId == campaignId);
                if (n == null) return Results.NotFound();
                n.Viewed = viewed;
                return Results.Ok();
            }
        });
        app.MapPost("/api/UserEmailModels/PostMarkAllRead", (string email) =>
        {
            lock (state) NotificationsOf(email).ForEach(n => n.Viewed = true);
            return Results.Ok();
        });
        app.MapGet("/api/NewModels/GetNewsApp", () => { lock (state) return Json(state.News.ToJsonString(relaxed)); });
        app.MapPost("/api/NewModels/InsertNewsView", (NewsView view) => { lock (state) state.NewsViews.Add(view); return Results.Ok(); });
        app.MapGet("/api/InstitutionalCalendar/GetEventsForApp", () => { lock (state) return Json(state.Events.ToJsonString(relaxed)); });
        app.MapGet("/api/MicrosoftGraph/GetUrlTeams", (string courseName) =>
        {
            lock (state) return Results.Json(state.Teams.GetValueOrDefault(courseName ?? "", ""));
        });
        app.MapPost("/api/DeviceTokenModels/PostDeviceTokenModel", (DeviceToken token) => { lock (state) state.DeviceTokens.Add(token); return Results.Ok(); });

        // Consulta de versión en las tiendas: la página de Google Play y el lookup de iTunes.
        app.MapGet("/store/apps/details", (string id) =>
            Results.Content($"<html><body><script>AF_initDataCallback({{key: 'ds:5', data:[[[\"{state.StoreVersion}\"]],[[[33]]]]}});</script></body></html>", "text/html; charset=utf-8"));
        app.MapGet("/lookup", (string bundleId) =>
            Results.Json(new { resultCount = 1, results = new[] { new { bundleId, version = state.StoreVersion } } }));

        // Traducción: la forma de respuesta de translate_a/single, con el texto sin cambios.
        app.MapGet("/translate_a/single", (string q, string sl) =>
            Json(JsonSerializer.Serialize(new object[] { new[] { new object[] { q, q, null, null, 10 } }, null, sl }, relaxed)));

        // Microsoft Graph: el usuario sale del "upn" del token (JWT sin firma).
        string UserOf(HttpRequest request)
        {
            var auth = request.Headers.Authorization.ToString();
            if (!auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
            var parts = auth.Substring(7).Trim().Split('.');
            try
            {
                var upn = JsonNode.Parse(Base64Url.DecodeFromChars(parts[1]))?["upn"]?.GetValue<string>();
                lock (state) return upn != null && state.Users.ContainsKey(upn) ? upn : null;
            }
            catch (Exception) { return null; }
        }
        IResult GraphError(int status, string code, string message) =>
            Results.Json(new { error = new { code, message } }, statusCode: status);
        IResult Unauthorized() => GraphError(401, "InvalidAuthenticationToken", "Access token is empty or invalid.");

        app.MapGet("/v1.0/me", (HttpRequest request) =>
        {
            var upn = UserOf(request);
            if (upn == null) return Unauthorized();
            lock (state) return Results.Json(new { displayName = state.Users[upn].DisplayName, mail = upn, userPrincipalName = upn });
        });
        app.MapGet("/v1.0/me/photo/$value", (HttpRequest request) =>
        {
            var upn = UserOf(request);
            if (upn == null) return Unauthorized();
            lock (state)
                return state.Users[upn].Photo is { } photo ? Results.Bytes(photo, "image/jpeg")
                    : GraphError(404, "ImageNotFound", "The photo wasn't found.");
        });
        app.MapPut("/v1.0/me/photo/$value", async (HttpRequest request) =>
        {
            var upn = UserOf(request);
            if (upn == null) return Unauthorized();
            using var body = new MemoryStream();
            await request.Body.CopyToAsync(body);
            lock (state) state.Users[upn].Photo = body.ToArray();
            return Results.Ok();
        });
        app.MapPost("/v1.0/me/sendMail", async (HttpRequest request) =>
        {
            var upn = UserOf(request);
            if (upn == null) return Unauthorized();
            var json = await JsonNode.ParseAsync(request.Body);
            lock (state) state.SentMails.Add(new SentMail(upn, json?["message"]?.DeepClone(), json?["saveToSentItems"]?.GetValue<bool>() ?? true));
            return Results.StatusCode(202);
        });
    }
}
