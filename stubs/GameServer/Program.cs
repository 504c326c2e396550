// Stand-in for the game's server: a small web app on 127.0.0.1 that keeps what each player posts, per
// path and localID, in memory and gives it back, and answers the control paths from its settings and clock.
// Start: dotnet run --project stubs/GameServer -- --port 5080 [--version X] [--unavailable] [--description KEY]
//        [--timer SECONDS] [--ban ID]... [--online ID]... [--data DIR]
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            WebApplication app = GameServerApp.Start(args);
            Console.WriteLine("Game server stand-in on " + GameServerApp.BaseUrl(app));
            app.WaitForShutdown();
        }
    }

    public static class GameServerApp
    {
        static readonly Regex plainName = new Regex("^[A-Za-z0-9-]+$");

        /// <summary>
        /// Builds and starts the server with the given command-line settings (--port 0 takes a free port).
        /// </summary>
        public static WebApplication Start(string[] args)
        {
            ServerSettings settings = ServerSettings.Parse(args);
            settings.dataDir ??= FindDataDir(Directory.GetCurrentDirectory()) ?? FindDataDir(AppContext.BaseDirectory);
            ServerState state = new ServerState(settings);
            Dictionary<string, double> rates = JsonSerializer.Deserialize<Dictionary<string, double>>(
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "rates.json")))!;

            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls("http://127.0.0.1:" + settings.port.ToString(CultureInfo.InvariantCulture));
            builder.Services.AddSingleton(state);
            WebApplication app = builder.Build();
            RouteGroupBuilder api = app.MapGroup("/api");

            api.MapGet("version", () => Results.Json(new
            {
                serverAvailable = settings.available,
                serverVersion = settings.version,
                description = settings.description,
                serverTimer = settings.serverTimer
            }));
            api.MapGet("time", () => ServerState.Format(ServerState.Now()));
            api.MapGet("quest-timer", () =>
            {
                DateTime now = ServerState.Now();
                return ((int)(now.Date.AddDays(1) - now).TotalSeconds).ToString(CultureInfo.InvariantCulture);
            });
            api.MapGet("unique-id", () => Guid.NewGuid().ToString("N"));

            api.MapGet("online", (string? localID) =>
                string.IsNullOrEmpty(localID) ? NoID() : Results.Text(settings.online.Contains(localID) ? "true" : "false"));
            api.MapGet("ban", (string? localID) =>
                string.IsNullOrEmpty(localID) ? NoID() : Results.Text(settings.banned.Contains(localID) ? "1" : "0"));
            api.MapGet("raft", (string? localID) =>
            {
                string? player = Record(state, "player", localID);
                if (player == null)
                {
                    return Results.NotFound();
                }
                using JsonDocument doc = JsonDocument.Parse(player);
                bool atSea = doc.RootElement.TryGetProperty("inWalking", out JsonElement walking) && walking.ValueKind == JsonValueKind.True;
                return Results.Text(atSea ? "1" : "0");
            });

            api.MapGet("player", (string? localID) => Stored(Record(state, "player", localID)));
            api.MapPost("player", async (HttpRequest request) =>
            {
                string body = await ReadBody(request);
                string? localID = JsonID(body, out string? googleID);
                if (localID == null)
                {
                    return NoID();
                }
                lock (state)
                {
                    return Results.Text(state.SavePlayer(localID, googleID, body));
                }
            });

            api.MapGet("timer/{name}", (string name, string? localID) =>
            {
                lock (state)
                {
                    return ServerState.Timers.Contains(name) && localID != null && state.timers.TryGetValue((name, localID), out DateTime stamp)
                        ? Results.Text(ServerState.Format(stamp))
                        : Results.NotFound();
                }
            });
            // Stamps now; with a "seconds" field, moves the held stamp (or now) back by that many seconds.
            api.MapPost("timer/{name}", async (string name, HttpRequest request) =>
            {
                if (!ServerState.Timers.Contains(name))
                {
                    return Results.NotFound();
                }
                IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
                string? localID = Id(request.Query["localID"]) ?? Id(form["localID"]);
                if (localID == null)
                {
                    return NoID();
                }
                lock (state)
                {
                    DateTime stamp = ServerState.Now();
                    if (int.TryParse(form["seconds"], NumberStyles.Integer, CultureInfo.InvariantCulture, out int seconds))
                    {
                        stamp = (state.timers.TryGetValue((name, localID), out DateTime held) ? held : stamp).AddSeconds(-seconds);
                    }
                    state.timers[(name, localID)] = stamp;
                    return Results.Text(ServerState.Format(stamp));
                }
            });

            api.MapPost("logs", async (HttpRequest request) =>
            {
                string body = await ReadBody(request);
                lock (state)
                {
                    ServerState.Append(state.logs, Id(request.Query["localID"]) ?? JsonID(body, out _) ?? "", body);
                }
                return Results.Ok();
            });
            api.MapPost("purchase-stage", async (HttpRequest request) =>
            {
                string body = await ReadBody(request);
                if (string.IsNullOrWhiteSpace(body))
                {
                    return Results.Ok();
                }
                string? localID = Id(request.Query["localID"]) ?? JsonID(body, out _);
                if (localID == null)
                {
                    return NoID();
                }
                lock (state)
                {
                    ServerState.Append(state.purchaseStages, localID, body);
                }
                return Results.Ok();
            });

            // Currency conversion in the shape of the outside service's answer, from the rate table
            // (US dollars for one unit of each currency).
            api.MapGet("convert", (string? access_key, string? from, string? to, string? amount) =>
            {
                from = from?.ToUpperInvariant();
                to = to?.ToUpperInvariant();
                if (string.IsNullOrEmpty(access_key) || from == null || !rates.ContainsKey(from) || to == null || !rates.ContainsKey(to)
                    || !double.TryParse(amount?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                {
                    return Results.Json(new { success = false });
                }
                double quote = rates[from] / rates[to];
                return Results.Json(new
                {
                    success = true,
                    query = new { from, to, amount = value },
                    info = new { timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), quote },
                    result = Math.Round(value * quote, 6)
                });
            });

            api.MapGet("localization", (string? language) =>
                language != null && plainName.IsMatch(language) ? StartFile(settings, "localization-" + language) : Results.NotFound());
            // A save path gives back its record; any other name is a starting parameter file from data/start/.
            api.MapGet("{name}", (string name, string? localID) =>
                ServerState.SavePaths.Contains(name) ? Stored(Record(state, name, localID)) : StartFile(settings, name));
            api.MapPost("{name}", async (string name, HttpRequest request) =>
            {
                if (!ServerState.SavePaths.Contains(name))
                {
                    return Results.NotFound();
                }
                string body = await ReadBody(request);
                if (string.IsNullOrWhiteSpace(body))
                {
                    return Results.Ok();
                }
                string? localID = Id(request.Query["localID"]) ?? JsonID(body, out _);
                if (localID == null)
                {
                    return NoID();
                }
                lock (state)
                {
                    state.records[(name, localID)] = body;
                }
                return Results.Ok();
            });

            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        /// <summary>
        /// "http://127.0.0.1:PORT/api/" of a started server.
        /// </summary>
        public static string BaseUrl(WebApplication app)
        {
            return app.Urls.First().TrimEnd('/') + "/api/";
        }

        static string? FindDataDir(string start)
        {
            for (DirectoryInfo? dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "data")) && Directory.Exists(Path.Combine(dir.FullName, "stubs", "GameServer")))
                {
                    return Path.Combine(dir.FullName, "data");
                }
            }
            return null;
        }

        static IResult StartFile(ServerSettings settings, string name)
        {
            string? path = settings.dataDir == null || !plainName.IsMatch(name) ? null : Path.Combine(settings.dataDir, "start", name + ".json");
            return path != null && File.Exists(path) ? Results.Text(File.ReadAllText(path), "application/json") : Results.NotFound();
        }

        static string? Record(ServerState state, string path, string? localID)
        {
            lock (state)
            {
                return localID != null && state.records.TryGetValue((path, localID), out string? text) ? text : null;
            }
        }

        static IResult Stored(string? text)
        {
            return text == null ? Results.NotFound() : Results.Text(text);
        }

        static IResult NoID()
        {
            return Results.Text("no localID", statusCode: 400);
        }

        static string? Id(string? value)
        {
            return string.IsNullOrEmpty(value) ? null : value;
        }

        static async Task<string> ReadBody(HttpRequest request)
        {
            using StreamReader reader = new StreamReader(request.Body);
            return await reader.ReadToEndAsync();
        }

        /// <summary>
        /// The body's "localID"; a body without that field (the rewards) is keyed by its "googleID".
        /// </summary>
        static string? JsonID(string body, out string? googleID)
        {
            googleID = null;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(body);
                JsonElement root = doc.RootElement;
                if (root.ValueKind != JsonValueKind.Object)
                {
                    return null;
                }
                googleID = root.TryGetProperty("googleID", out JsonElement google) && google.ValueKind == JsonValueKind.String ? Id(google.GetString()) : null;
                if (!root.TryGetProperty("localID", out JsonElement local))
                {
                    return googleID;
                }
                return local.ValueKind == JsonValueKind.String ? Id(local.GetString()) : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
