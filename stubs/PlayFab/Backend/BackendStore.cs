// Stand-in for the PlayFab backend's player storage (backend service): accounts as JSON files in the backend folder, shared by every running copy under a file lock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using PlayFab.ClientModels;

namespace PlayFab.StandIn
{
    /// <summary>One player account as the backend keeps it.</summary>
    public class Account
    {
        public string PlayFabId;
        public DateTime Created;
        public DateTime? LastLogin;
        /// <summary>Set at sign-in; the Last_Login statistic takes the sign-in time after the session's first statistics read.</summary>
        public DateTime? PendingLoginStamp;
        public string DisplayName;

        // Linked identities.
        public string CustomId;
        public string AndroidDeviceId;
        public string IOSDeviceId;
        public string FacebookId;
        public string FacebookName;

        /// <summary>Client-writable data (UpdateUserData).</summary>
        public Dictionary<string, string> UserData = new Dictionary<string, string>();
        /// <summary>Data only the server (cloud scripts) writes.</summary>
        public Dictionary<string, string> ReadOnlyData = new Dictionary<string, string>();
        public Dictionary<string, int> Statistics = new Dictionary<string, int>();
        public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
        public List<ItemInstance> Inventory = new List<ItemInstance>();
        /// <summary>PlayFabIds added with AddFriend.</summary>
        public List<string> Friends = new List<string>();
        public List<PlayerEvent> Events = new List<PlayerEvent>();
        /// <summary>Pushes sent to this player, waiting for the push stand-in to take them.</summary>
        public List<PendingPush> PendingPushes = new List<PendingPush>();
        public string PushPlatform;
        public string PushDeviceToken;
        /// <summary>The match StartGame opened and EndGame closes.</summary>
        public StartedGame CurrentGame;

        public int Currency(string code)
        {
            int value;
            return VirtualCurrency.TryGetValue(code, out value) ? value : 0;
        }

        public void AddCurrency(string code, int amount)
        {
            VirtualCurrency[code] = Currency(code) + amount;
        }

        public int Statistic(string name)
        {
            int value;
            return Statistics.TryGetValue(name, out value) ? value : 0;
        }
    }

    public class PlayerEvent
    {
        public string EventName;
        public DateTime Timestamp;
        public Dictionary<string, object> Body;
    }

    /// <summary>A push notification for a player: its text and the additional data the game reads.</summary>
    public class PendingPush
    {
        public string Message;
        public Dictionary<string, string> Data = new Dictionary<string, string>();
        public DateTime Time;
    }

    public class StartedGame
    {
        public string ArenaId;
        public string OpponentId;
        public string BallId;
        public DateTime StartTime;
    }

    /// <summary>Title-wide state: receipts and coupons already used.</summary>
    public class TitleState
    {
        public List<string> UsedReceipts = new List<string>();
        public List<string> UsedCoupons = new List<string>();
    }

    /// <summary>
    /// One read-modify-write of the backend folder. Holds the folder's lock file (FileShare.None,
    /// retried) until disposed; accounts read through it are written back on Commit if changed.
    /// Layout: index.json (identity → PlayFabId), title.json, accounts/{PlayFabId}.json.
    /// </summary>
    public sealed class BackendTransaction : IDisposable
    {
        private static readonly object processLock = new object();
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            DateParseHandling = DateParseHandling.None,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        };

        private readonly string directory;
        private readonly FileStream lockFile;
        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private readonly Dictionary<string, string> loadedJson = new Dictionary<string, string>();
        private Dictionary<string, string> index;
        private string indexJson;
        private TitleState title;
        private string titleJson;

        public BackendTransaction(string directory)
        {
            this.directory = directory;
            Directory.CreateDirectory(Path.Combine(directory, "accounts"));
            Monitor.Enter(processLock);
            try
            {
                lockFile = OpenLock(Path.Combine(directory, ".lock"));
            }
            catch
            {
                Monitor.Exit(processLock);
                throw;
            }
        }

        private static FileStream OpenLock(string path)
        {
            var waited = TimeSpan.Zero;
            while (true)
            {
                try
                {
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException)
                {
                    if (waited > TimeSpan.FromSeconds(15))
                        throw;
                    Thread.Sleep(10);
                    waited += TimeSpan.FromMilliseconds(10);
                }
            }
        }

        /// <summary>identity key ("custom:…", "android:…", "ios:…", "facebook:…") → PlayFabId.</summary>
        public Dictionary<string, string> Index
        {
            get
            {
                if (index == null)
                {
                    indexJson = ReadFile("index.json");
                    index = indexJson == null ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(indexJson, settings);
                }
                return index;
            }
        }

        public TitleState Title
        {
            get
            {
                if (title == null)
                {
                    titleJson = ReadFile("title.json");
                    title = titleJson == null ? new TitleState() : JsonConvert.DeserializeObject<TitleState>(titleJson, settings);
                }
                return title;
            }
        }

        /// <summary>The account with this PlayFabId, or null.</summary>
        public Account Get(string playFabId)
        {
            if (string.IsNullOrEmpty(playFabId) || playFabId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return null;
            Account account;
            if (accounts.TryGetValue(playFabId, out account))
                return account;
            var json = ReadFile(Path.Combine("accounts", playFabId + ".json"));
            if (json == null)
                return null;
            account = JsonConvert.DeserializeObject<Account>(json, settings);
            accounts[playFabId] = account;
            loadedJson[playFabId] = JsonConvert.SerializeObject(account, settings);
            return account;
        }

        /// <summary>The account an identity key points to, or null.</summary>
        public Account Find(string identityKey)
        {
            string id;
            return identityKey != null && Index.TryGetValue(identityKey, out id) ? Get(id) : null;
        }

        public Account Create()
        {
            string id;
            do id = NewId(); while (File.Exists(Path.Combine(directory, "accounts", id + ".json")));
            var account = new Account { PlayFabId = id, Created = DateTime.UtcNow };
            accounts[id] = account;
            return account;
        }

        /// <summary>16 upper-case hex digits, as PlayFab ids and item instance ids look.</summary>
        public static string NewId()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
        }

        public void Commit()
        {
            foreach (var pair in accounts)
            {
                var json = JsonConvert.SerializeObject(pair.Value, settings);
                string before;
                if (!loadedJson.TryGetValue(pair.Key, out before) || before != json)
                    WriteFile(Path.Combine("accounts", pair.Key + ".json"), json);
                loadedJson[pair.Key] = json;
            }
            if (index != null)
            {
                var json = JsonConvert.SerializeObject(index, settings);
                if (json != indexJson) WriteFile("index.json", json);
                indexJson = json;
            }
            if (title != null)
            {
                var json = JsonConvert.SerializeObject(title, settings);
                if (json != titleJson) WriteFile("title.json", json);
                titleJson = json;
            }
        }

        private string ReadFile(string name)
        {
            var path = Path.Combine(directory, name);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        private void WriteFile(string name, string text)
        {
            var path = Path.Combine(directory, name);
            var temp = path + ".tmp";
            File.WriteAllText(temp, text);
            File.Move(temp, path, true);
        }

        public void Dispose()
        {
            lockFile.Dispose();
            Monitor.Exit(processLock);
        }
    }
}
