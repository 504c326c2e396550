// Stand-in for the game's server: its settings (from the command line) and what it keeps in memory.
using System.Globalization;

namespace GameServer
{
    public class ServerSettings
    {
        public int port = 5080;
        public string version = "1.0";
        public bool available = true;
        public string description = "";
        public float serverTimer;
        public HashSet<string> banned = new HashSet<string>();
        public HashSet<string> online = new HashSet<string>();
        public string? dataDir;

        public static ServerSettings Parse(string[] args)
        {
            ServerSettings settings = new ServerSettings();
            for (int i = 0; i < args.Length; i++)
            {
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(args[i] + " needs a value");
                switch (args[i])
                {
                    case "--port": settings.port = int.Parse(Next(), CultureInfo.InvariantCulture); break;
                    case "--version": settings.version = Next(); break;
                    case "--unavailable": settings.available = false; break;
                    case "--description": settings.description = Next(); break;
                    case "--timer": settings.serverTimer = float.Parse(Next(), CultureInfo.InvariantCulture); break;
                    case "--ban": settings.banned.Add(Next()); break;
                    case "--online": settings.online.Add(Next()); break;
                    case "--data": settings.dataDir = Path.GetFullPath(Next()); break;
                    default: throw new ArgumentException("unknown setting " + args[i]);
                }
            }
            return settings;
        }
    }

    /// <summary>
    /// Everything posted, per path and localID, plus the timer stamps, the Google accounts and the logs.
    /// Callers lock the instance.
    /// </summary>
    public class ServerState
    {
        public const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        // Save/load pairs: POST path stores the body, GET path gives back the last one.
        public static readonly HashSet<string> SavePaths = new HashSet<string>
        {
            "player-sequences", "learned-recipes", "restorable-objects", "player-body", "tech-list", "inventory",
            "equipment", "player-chest-items", "cloud-items", "player-diary-notes", "player-ship-stuff",
            "player-repair-items", "pref-records", "player-ship-chests", "player-scene-chests", "player-quests",
            "player-rewards", "tutorial-save-data", "after-craft-items", "items-in-craft"
        };

        // Made for a new player as an empty body, which the game's loaders read as "nothing saved yet";
        // the game's downloads treat these as an error when missing.
        public static readonly string[] NewPlayerRecords =
        {
            "inventory", "equipment", "player-chest-items", "cloud-items", "player-diary-notes",
            "player-ship-stuff", "restorable-objects", "player-sequences"
        };

        public static readonly string[] Timers = { "last-save", "walking", "craft" };

        public readonly ServerSettings settings;
        public readonly Dictionary<(string path, string localID), string> records = new Dictionary<(string, string), string>();
        public readonly Dictionary<(string timer, string localID), DateTime> timers = new Dictionary<(string, string), DateTime>();
        public readonly Dictionary<string, string> googleOwners = new Dictionary<string, string>();
        public readonly Dictionary<string, List<string>> logs = new Dictionary<string, List<string>>();
        public readonly Dictionary<string, List<string>> purchaseStages = new Dictionary<string, List<string>>();

        public ServerState(ServerSettings settings)
        {
            this.settings = settings;
        }

        public static DateTime Now()
        {
            return DateTime.Now;
        }

        public static string Format(DateTime time)
        {
            return time.ToString(TimeFormat, CultureInfo.InvariantCulture);
        }

        public bool IsPlayer(string localID)
        {
            return records.ContainsKey(("player", localID));
        }

        /// <summary>
        /// Saves the player; a new localID is registered with its empty records and timer stamps.
        /// Answers "1" without saving when the googleID already belongs to another localID, else "0".
        /// </summary>
        public string SavePlayer(string localID, string? googleID, string json)
        {
            if (!string.IsNullOrEmpty(googleID) && googleOwners.TryGetValue(googleID, out string? owner) && owner != localID)
            {
                return "1";
            }
            if (!IsPlayer(localID))
            {
                foreach (string path in NewPlayerRecords)
                {
                    records.TryAdd((path, localID), "");
                }
                foreach (string timer in Timers)
                {
                    timers.TryAdd((timer, localID), Now());
                }
            }
            records[("player", localID)] = json;
            foreach (string account in googleOwners.Where(p => p.Value == localID && p.Key != googleID).Select(p => p.Key).ToList())
            {
                googleOwners.Remove(account);
            }
            if (!string.IsNullOrEmpty(googleID))
            {
                googleOwners[googleID] = localID;
            }
            return "0";
        }

        public static void Append(Dictionary<string, List<string>> lists, string key, string line)
        {
            if (!lists.TryGetValue(key, out List<string>? list))
            {
                lists[key] = list = new List<string>();
            }
            list.Add(line);
        }
    }
}
