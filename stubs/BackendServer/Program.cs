// Stand-in for the game's backend server (IDP, awards, activities): routes of BackendUrlSettings, kept in memory and, with
// `--store FILE`, in that file across starts. Not the real backend.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

// Port: `--port N`, a bare number, or BACKEND_PORT; default 5080. Listens on 127.0.0.1 only.
var builder = WebApplication.CreateBuilder(args);
string portText = builder.Configuration["port"] ?? args.FirstOrDefault(a => int.TryParse(a, out _))
    ?? Environment.GetEnvironmentVariable("BACKEND_PORT") ?? "5080";
builder.WebHost.UseUrls($"http://127.0.0.1:{int.Parse(portText)}");
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
var store = new Store(builder.Configuration["store"]);
lock (StandInServer.Running)
    StandInServer.Running[int.Parse(portText)] = app;

// --- IDP: registration, tokens, user, Talent link ---
app.MapPost("/auth/register", async (HttpRequest request) =>
{
    if (await ReadJson(request) is not JsonObject body || Text(body, "device_id") is null || Text(body, "application_id") is null)
        return Results.BadRequest(new { detail = "device_id and application_id are required" });
    Player player = store.Register(Text(body, "device_id"), Text(body, "application_id"));
    return Results.Json(new { player_id = player.Id, player_secret = player.Secret });
});

app.MapPost("/issue-token", async (HttpRequest request) =>
{
    if (await ReadJson(request) is not JsonObject body)
        return Results.BadRequest();
    (string token, int expiresIn) = store.IssueToken(Text(body, "player_id"), Text(body, "player_secret"), Text(body, "application_id"));
    return token is null ? Results.Unauthorized() : Results.Json(new { token, expires_in = expiresIn });
});

app.MapGet("/users/me", (HttpRequest request) =>
    Authorized(request, player => Results.Text(store.Read(() => player.User.ToJsonString()), "application/json")));

app.MapPatch("/users/me", async (HttpRequest request) =>
{
    JsonNode body = await ReadJson(request);
    return Authorized(request, player =>
    {
        if (body is not JsonObject fields)
            return Results.BadRequest();
        store.Write(() =>
        {
            foreach ((string key, JsonNode value) in fields)
                player.User[key] = value?.DeepClone();
        });
        return Results.Text(store.Read(() => player.User.ToJsonString()), "application/json");
    });
});

app.MapGet("/player/{playerId}", (HttpRequest request, string playerId) => Authorized(request, player =>
    player.Id != playerId
        ? Results.StatusCode(StatusCodes.Status403Forbidden)
        : Results.Json(new { player_id = player.Id, talent_id = store.Read(() => player.TalentId) })));

// The browser sign-in cannot happen here: asking for the login link links the player to a Talent account at once, and
// the link given back is the redirect_uri that the sign-in would end on.
app.MapGet("/auth/connect-talent", (HttpRequest request) => Authorized(request, player =>
{
    store.Write(() => player.TalentId ??= "talent-" + player.Id);
    return Results.Text(request.Query["redirect_uri"].ToString(), "text/plain");
}));

app.MapPost("/talent-oauth/disconnect", (HttpRequest request) => Authorized(request, player =>
{
    store.Write(() => player.TalentId = null);
    return Results.Ok();
}));

// --- Catalogues nobody in the game sends: empty until a client PUTs a JSON array ---
MapCatalogue("/applications", "applications", wrapInResults: false);
MapCatalogue("/api/banners", "banners", wrapInResults: true);
MapCatalogue("/awards", "awards", wrapInResults: false);
MapCatalogue("/traditions", "traditions", wrapInResults: false);

// A tradition the server was never given is unknown (404), so the game falls back to its own tools list.
app.MapGet("/traditions/{traditionId:int}/instruments", (int traditionId) =>
{
    string tools = store.Read(() => store.Catalogue("instruments/" + traditionId)?.ToJsonString());
    return tools is null ? Results.NotFound() : Results.Text(tools, "application/json");
});
app.MapPut("/traditions/{traditionId:int}/instruments", async (HttpRequest request, int traditionId) =>
    await ReadJson(request) is JsonArray list ? Stored(store.SetCatalogue("instruments/" + traditionId, list)) : Results.BadRequest());

// --- Per-player award records and progress ---
MapPlayerList("/user-awards", player => player.UserAwards, (player, list) => player.UserAwards = list);
MapPlayerList("/user-progress", player => player.UserProgress, (player, list) => player.UserProgress = list);

// --- Activities and artefacts ---
app.MapPost("/activities", async (HttpRequest request) =>
{
    JsonNode body = await ReadJson(request);
    return Authorized(request, player =>
    {
        if (body is not JsonArray activities || activities.Any(a => a is not JsonObject))
            return Results.BadRequest(new { detail = "a JSON array of activity objects is expected" });
        var answers = new JsonArray();
        store.Write(() =>
        {
            foreach (JsonObject activity in activities.Cast<JsonObject>())
            {
                string id = Guid.NewGuid().ToString("N");
                var kept = (JsonObject)activity.DeepClone();
                kept["id"] = id;
                player.Activities.Add(kept);
                answers.Add(new JsonObject { ["id"] = id });
            }
        });
        return Results.Text(answers.ToJsonString(), "application/json");
    });
});

app.MapGet("/activities", (HttpRequest request) =>
    Authorized(request, player => Results.Text(store.Read(() => new JsonArray(player.Activities.Select(a => a.DeepClone()).ToArray()).ToJsonString()), "application/json")));

app.MapPost("/artefacts", async (HttpRequest request) =>
{
    string content = await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync();
    return Authorized(request, player =>
    {
        string checksum = Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(content)));
        if (!string.Equals(request.Headers["X-Checksum"], checksum, StringComparison.OrdinalIgnoreCase))
            return Results.UnprocessableEntity(new { detail = "X-Checksum does not match the body" });
        var artefact = new Artefact(Guid.NewGuid().ToString("N"), player.Id, request.Headers["X-Artefact-Type"], request.ContentType, content);
        store.Write(() => store.Artefacts[artefact.Id] = artefact);
        return Results.Json(artefact.Id);
    });
});

app.MapGet("/artefacts/{artefactId}", (HttpRequest request, string artefactId) => Authorized(request, player =>
    store.Read(() => store.Artefacts.GetValueOrDefault(artefactId)) is { } artefact && artefact.OwnerId == player.Id
        ? Results.Text(artefact.Content, artefact.ContentType)
        : Results.NotFound()));

app.MapPost("/artefacts/{artefactId}/set-uploaded", (HttpRequest request, string artefactId) => Authorized(request, player =>
{
    Artefact artefact = store.Read(() => store.Artefacts.GetValueOrDefault(artefactId));
    if (artefact is null || artefact.OwnerId != player.Id)
        return Results.NotFound();
    store.Write(() => artefact.Uploaded = true);
    return Results.Json(new { id = artefact.Id, uploaded = true });
}));

Console.WriteLine($"Backend stand-in listening on http://127.0.0.1:{portText}");
app.Run();

// Runs the handler for the player whose token the Authorization header carries ("<token>" or "Bearer <token>"), else 401.
IResult Authorized(HttpRequest request, Func<Player, IResult> handler)
{
    string header = request.Headers.Authorization.ToString();
    string token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7) : header;
    Player player = store.PlayerByToken(token.Trim());
    return player is null ? Results.Unauthorized() : handler(player);
}

void MapCatalogue(string route, string key, bool wrapInResults)
{
    app.MapGet(route, () =>
    {
        string list = store.Read(() => store.Catalogue(key)?.ToJsonString()) ?? "[]";
        return Results.Text(wrapInResults ? $"{{\"results\":{list}}}" : list, "application/json");
    });
    app.MapPut(route, async (HttpRequest request) =>
        await ReadJson(request) is JsonArray list ? Stored(store.SetCatalogue(key, list)) : Results.BadRequest());
}

void MapPlayerList(string route, Func<Player, JsonArray> get, Action<Player, JsonArray> set)
{
    app.MapGet(route, (HttpRequest request) =>
        Authorized(request, player => Results.Text(store.Read(() => get(player).ToJsonString()), "application/json")));
    app.MapPut(route, async (HttpRequest request) =>
    {
        JsonNode body = await ReadJson(request);
        return Authorized(request, player =>
        {
            if (body is not JsonArray list)
                return Results.BadRequest();
            store.Write(() => set(player, list));
            return Stored(list.Count);
        });
    });
}

static IResult Stored(int count) => Results.Json(new { stored = count });

static string Text(JsonObject json, string key) =>
    json.TryGetPropertyValue(key, out JsonNode value) && value is JsonValue v && v.ToString() is { Length: > 0 } s ? s : null;

static async Task<JsonNode> ReadJson(HttpRequest request)
{
    try
    {
        return JsonNode.Parse(await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync());
    }
    catch (System.Text.Json.JsonException)
    {
        return null;
    }
}

/// <summary>The servers started in this process by port (the start stops its own through its Lifetime).</summary>
public static class StandInServer
{
    public static readonly Dictionary<int, WebApplication> Running = new Dictionary<int, WebApplication>();
}

/// <summary>A registered player with what was sent for it.</summary>
sealed class Player
{
    public string Id;
    public string Secret;
    public string DeviceId;
    public string ApplicationId;
    public string TalentId;
    public JsonObject User;
    public List<JsonObject> Activities = new List<JsonObject>();
    public JsonArray UserAwards = new JsonArray();
    public JsonArray UserProgress = new JsonArray();
}

sealed class Artefact
{
    public readonly string Id, OwnerId, Type, ContentType, Content;
    public bool Uploaded;

    public Artefact(string id, string ownerId, string type, string contentType, string content)
    {
        (Id, OwnerId, Type, ContentType, Content) = (id, ownerId, type, contentType ?? "text/plain", content);
    }
}

/// <summary>Everything the server keeps, behind one lock; with a file, read from it at start and written to it on every change.</summary>
sealed class Store
{
    private const int TokenLifetimeSeconds = 3600;
    private static readonly JsonSerializerOptions FileFormat = new JsonSerializerOptions { IncludeFields = true };
    private readonly object _lock = new object();
    private readonly string _file;
    private readonly Saved _saved = new Saved();
    private Dictionary<string, Player> _players => _saved.Players;
    private Dictionary<string, (string PlayerId, DateTime Expires)> _tokens => _saved.Tokens;
    private Dictionary<string, JsonArray> _catalogues => _saved.Catalogues;
    public Dictionary<string, Artefact> Artefacts => _saved.Artefacts;

    public Store(string file)
    {
        _file = file;
        if (file != null && File.Exists(file))
            _saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(file), FileFormat);
    }

    public T Read<T>(Func<T> read) { lock (_lock) return read(); }
    public void Write(Action write) { lock (_lock) { write(); Save(); } }

    private void Save()
    {
        if (_file is null)
            return;
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_file)));
        File.WriteAllText(_file + ".tmp", JsonSerializer.Serialize(_saved, FileFormat));
        File.Move(_file + ".tmp", _file, true);
    }

    private sealed class Saved
    {
        public Dictionary<string, Player> Players = new Dictionary<string, Player>();
        public Dictionary<string, (string PlayerId, DateTime Expires)> Tokens = new Dictionary<string, (string, DateTime)>();
        public Dictionary<string, JsonArray> Catalogues = new Dictionary<string, JsonArray>();
        public Dictionary<string, Artefact> Artefacts = new Dictionary<string, Artefact>();
    }

    public Player Register(string deviceId, string applicationId)
    {
        var player = new Player
        {
            Id = Guid.NewGuid().ToString("N"),
            Secret = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16)),
            DeviceId = deviceId,
            ApplicationId = applicationId,
        };
        player.User = new JsonObject { ["player_id"] = player.Id, ["name"] = "", ["avatarId"] = 0, ["progress"] = null };
        Write(() => _players[player.Id] = player);
        return player;
    }

    /// <summary>A new token for a known player whose secret and application match; (null, 0) otherwise.</summary>
    public (string, int) IssueToken(string playerId, string secret, string applicationId)
    {
        lock (_lock)
        {
            if (playerId is null || !_players.TryGetValue(playerId, out Player player) || player.Secret != secret
                || (applicationId != null && applicationId != player.ApplicationId))
                return (null, 0);
            string token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(24));
            _tokens[token] = (player.Id, DateTime.UtcNow.AddSeconds(TokenLifetimeSeconds));
            Save();
            return (token, TokenLifetimeSeconds);
        }
    }

    public Player PlayerByToken(string token)
    {
        lock (_lock)
            return token.Length > 0 && _tokens.TryGetValue(token, out var entry) && entry.Expires > DateTime.UtcNow
                ? _players.GetValueOrDefault(entry.PlayerId)
                : null;
    }

    public JsonArray Catalogue(string key) => Read(() => _catalogues.GetValueOrDefault(key));

    public int SetCatalogue(string key, JsonArray list)
    {
        Write(() => _catalogues[key] = list);
        return list.Count;
    }
}
