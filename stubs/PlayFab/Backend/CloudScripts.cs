// Stand-in for the PlayFab title's cloud-script functions (backend service): each applies to the stored account what the game mirrors locally and answers in the shape its request class reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab.StandIn
{
    public static class CloudScripts
    {
        /// <summary>What one function run sees: the stored accounts, the caller, its arguments and a log.</summary>
        public class Context
        {
            public BackendTransaction Tx;
            public Account Me;
            public JObject Args;
            public List<LogStatement> Logs = new List<LogStatement>();

            public string Arg(string name)
            {
                var token = Args[name];
                return token == null || token.Type == JTokenType.Null ? null : token.ToString();
            }

            public void Log(string message)
            {
                Logs.Add(new LogStatement { Level = "Info", Message = message });
            }
        }

        private static readonly Dictionary<string, Func<Context, object>> functions = new Dictionary<string, Func<Context, object>>
        {
            { "StartGame", StartGame },
            { "EndGame", EndGame },
            { "ClaimDailyGift", ClaimDailyGift },
            { "ClaimFreeGift", ClaimFreeGift },
            { "WatchAd", WatchAd },
            { "ClaimFBReward", ClaimFBReward },
            { "StartChallenge", StartChallenge },
            { "DeleteChallenge", DeleteChallenge },
            { "BroadcastOnlineVer2", BroadcastOnlineVer2 },
            { "GetPlayerInfo", GetPlayerInfo },
            { "RedeemCoupon", RedeemCoupon }
        };

        internal static ExecuteCloudScriptResult Execute(BackendTransaction tx, ExecuteCloudScriptRequest request)
        {
            var context = new Context { Tx = tx, Me = Backend.Me(tx) };
            var result = new ExecuteCloudScriptResult { FunctionName = request.FunctionName, Logs = context.Logs };
            Func<Context, object> function;
            if (request.FunctionName == null || !functions.TryGetValue(request.FunctionName, out function))
            {
                result.Error = new ScriptExecutionError { Error = "CloudScriptNotFound", Message = "No function named " + request.FunctionName + " was found to execute" };
                return result;
            }
            context.Args = (request.FunctionParameter == null ? null : JToken.FromObject(request.FunctionParameter)) as JObject ?? new JObject();
            // An exception thrown by a function leaves this method here, while PlayFab catches
            // script errors and reports them in the result's Error with the call itself
            // succeeding.
            var answer = function(context);
            result.FunctionResult = answer == null ? null : JToken.FromObject(answer);
            foreach (var log in context.Logs)
                Console.WriteLine("[PlayFab] " + request.FunctionName + ": " + log.Message);
            return result;
        }

        // ---- title data read by the scripts ----
        private static JObject GameConfig { get { return TitleContent.Get<JObject>("GameConfig") ?? new JObject(); } }

        private static int Config(string name)
        {
            var token = GameConfig[name];
            return token == null ? 0 : token.Value<int>();
        }

        private static JObject Arena(string id)
        {
            var arenas = TitleContent.Get<JArray>("ArenaConfig") ?? new JArray();
            return arenas.OfType<JObject>().FirstOrDefault(a => (string)a["Key"] == id);
        }

        private static List<JObject> Levels { get { return (TitleContent.Get<JArray>("PlayerLevel") ?? new JArray()).OfType<JObject>().OrderBy(l => (int)l["Level"]).ToList(); } }

        // ---- stored values ----
        private static string Now { get { return DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture); } }

        private static int ReadInt(Account account, string key, int fallback)
        {
            string value;
            int number;
            return account.ReadOnlyData.TryGetValue(key, out value) && int.TryParse(value, out number) ? number : fallback;
        }

        private static DateTime ReadTime(Account account, string key)
        {
            string value;
            DateTime time;
            if (account.ReadOnlyData.TryGetValue(key, out value) && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time))
                return time;
            return DateTime.MinValue;
        }

        private static int Level(Account account)
        {
            return Math.Max(1, ReadInt(account, "Level", 1));
        }

        private static void AddStatistic(Account account, string name, int amount)
        {
            account.Statistics[name] = account.Statistic(name) + amount;
        }

        private static bool CoolingDown(Account account, string key, int cooldownMinutes)
        {
            // A couple of seconds' slack for the client's own clock check.
            return ReadTime(account, key).AddMinutes(cooldownMinutes) > DateTime.UtcNow.AddSeconds(2);
        }

        // ---- gifts and rewards ----

        /// <summary>Daily gift: the level's DailyGiftSCReward once per DailyGiftCooldown minutes.</summary>
        private static object ClaimDailyGift(Context c)
        {
            if (CoolingDown(c.Me, "DailyGiftClaimedTime", Config("DailyGiftCooldown")))
                return new { Status = 1, ClaimedTime = c.Me.ReadOnlyData["DailyGiftClaimedTime"], SCReward = 0 };
            var levels = Levels;
            var level = Level(c.Me);
            int reward = levels.Count == 0 ? 0 : (int)levels[Math.Min(level, levels.Count) - 1]["DailyGiftSCReward"];
            c.Me.AddCurrency("SC", reward);
            c.Me.ReadOnlyData["DailyGiftClaimedTime"] = Now;
            c.Log("daily gift: SC +" + reward);
            return new { Status = 0, ClaimedTime = c.Me.ReadOnlyData["DailyGiftClaimedTime"], SCReward = reward };
        }

        /// <summary>Free coins: FreeSCReward once per FreeGiftCooldown minutes.</summary>
        private static object ClaimFreeGift(Context c)
        {
            if (CoolingDown(c.Me, "FreeGiftClaimedTime", Config("FreeGiftCooldown")))
                return new { Status = 1, ClaimedTime = c.Me.ReadOnlyData["FreeGiftClaimedTime"], SCReward = 0 };
            int reward = Config("FreeSCReward");
            c.Me.AddCurrency("SC", reward);
            c.Me.ReadOnlyData["FreeGiftClaimedTime"] = Now;
            c.Log("free gift: SC +" + reward);
            return new { Status = 0, ClaimedTime = c.Me.ReadOnlyData["FreeGiftClaimedTime"], SCReward = reward };
        }

        /// <summary>A rewarded video watched: VideoAdReward.</summary>
        private static object WatchAd(Context c)
        {
            int reward = Config("VideoAdReward");
            c.Me.AddCurrency("SC", reward);
            c.Log("video reward: SC +" + reward);
            return new { Status = 0, ClaimedTime = Now, SCReward = reward };
        }

        /// <summary>The one-time reward for linking Facebook: FBLoginReward hard currency.</summary>
        private static object ClaimFBReward(Context c)
        {
            string used;
            if (c.Me.ReadOnlyData.TryGetValue("FBRewardUsed", out used) && used.Equals("true", StringComparison.OrdinalIgnoreCase))
                return new { Status = 1, HCReward = 0 };
            if (c.Me.FacebookId == null)
                return new { Status = 2, HCReward = 0 };
            var token = GameConfig["FBLoginReward"];
            int reward = token == null ? 5 : token.Value<int>();
            c.Me.AddCurrency("HC", reward);
            c.Me.ReadOnlyData["FBRewardUsed"] = "true";
            c.Log("Facebook reward: HC +" + reward);
            return new { Status = 0, HCReward = reward };
        }

        // ---- matches ----

        /// <summary>
        /// A match starts: the arena's entry fee is taken and Total_Games counted. Status 1: no such
        /// arena; 2: not enough coins.
        /// </summary>
        private static object StartGame(Context c)
        {
            var arenaId = c.Arg("ArenaId");
            var arena = Arena(arenaId);
            if (arena == null)
                return new { Status = 1 };
            int fee = (int)arena["EntryFee"];
            if (c.Me.Currency("SC") < fee)
                return new { Status = 2 };
            c.Me.AddCurrency("SC", -fee);
            AddStatistic(c.Me, "Total_Games", 1);
            c.Me.CurrentGame = new StartedGame { ArenaId = arenaId, OpponentId = c.Arg("OpponentId"), BallId = c.Arg("BallId"), StartTime = DateTime.UtcNow };
            c.Log("match in " + arenaId + " against " + c.Me.CurrentGame.OpponentId + ": SC -" + fee);
            // A challenge from this opponent has led to this match: it is not shown again.
            RemoveChallenges(c.Me, c.Me.CurrentGame.OpponentId);
            return new { Status = 0, Game = GameRecord(c.Me.CurrentGame, null, false) };
        }

        /// <summary>
        /// The match started in this arena ends: the winner gets the prize (Total_Wins,
        /// Total_Coins_Won); both get the arena's XP, and each level reached gives HCLevelReward.
        /// Status 1: no match of that arena was started.
        /// </summary>
        private static object EndGame(Context c)
        {
            var game = c.Me.CurrentGame;
            var arenaId = c.Arg("ArenaId");
            var arena = Arena(arenaId);
            if (game == null || game.ArenaId != arenaId || arena == null)
                return new { Status = 1 };
            bool winner = c.Args["IsWinner"] != null && c.Args["IsWinner"].Value<bool>();
            c.Me.CurrentGame = null;
            if (winner)
            {
                int prize = (int)arena["Prize"];
                c.Me.AddCurrency("SC", prize);
                AddStatistic(c.Me, "Total_Wins", 1);
                AddStatistic(c.Me, "Total_Coins_Won", prize);
                c.Log("won in " + arenaId + ": SC +" + prize);
            }
            AddExperience(c, (int)arena[winner ? "XPWin" : "XPLoose"]);
            return new { Status = 0, Game = GameRecord(game, DateTime.UtcNow, winner) };
        }

        private static object GameRecord(StartedGame game, DateTime? end, bool winner)
        {
            return new
            {
                StartTime = game.StartTime.ToString("o", CultureInfo.InvariantCulture),
                EndTime = end.HasValue ? end.Value.ToString("o", CultureInfo.InvariantCulture) : null,
                game.ArenaId,
                game.OpponentId,
                Winner = winner
            };
        }

        /// <summary>Experience is the total gained; the level is the highest PlayerLevel entry whose Experience it reaches.</summary>
        private static void AddExperience(Context c, int xp)
        {
            int experience = ReadInt(c.Me, "Experience", 0) + xp;
            c.Me.ReadOnlyData["Experience"] = experience.ToString(CultureInfo.InvariantCulture);
            int level = Level(c.Me);
            int reached = level;
            foreach (var entry in Levels)
                if ((int)entry["Experience"] <= experience)
                    reached = Math.Max(reached, (int)entry["Level"]);
            if (reached > level)
            {
                int reward = Config("HCLevelReward") * (reached - level);
                c.Me.AddCurrency("HC", reward);
                c.Me.ReadOnlyData["Level"] = reached.ToString(CultureInfo.InvariantCulture);
                c.Log("level " + level + " → " + reached + ": HC +" + reward);
            }
            c.Me.Statistics["Player_Level"] = reached;
            c.Log("XP +" + xp + " = " + experience);
        }

        // ---- friends and challenges ----
        private static JArray Challenges(Account account)
        {
            string value;
            if (account.ReadOnlyData.TryGetValue("Challenges", out value) && !string.IsNullOrEmpty(value))
            {
                try
                {
                    using (var reader = new JsonTextReader(new System.IO.StringReader(value)) { DateParseHandling = DateParseHandling.None })
                        return JArray.Load(reader);
                }
                catch (JsonException)
                {
                }
            }
            return new JArray();
        }

        private static void Push(Account account, string message, Dictionary<string, string> data)
        {
            account.PendingPushes.Add(new PendingPush { Message = message, Data = data, Time = DateTime.UtcNow });
        }

        /// <summary>
        /// A challenge to a friend: stored in the friend's read-only "Challenges" (one per
        /// challenger, the newest) and sent to them as a push with FromId and ArenaId.
        /// </summary>
        private static object StartChallenge(Context c)
        {
            var target = c.Tx.Get(c.Arg("PlayerId"));
            var arenaId = c.Arg("ArenaId");
            if (target == null || target.PlayFabId == c.Me.PlayFabId || Arena(arenaId) == null)
                return new { PushSent = false };
            var challenges = Challenges(target);
            foreach (var old in challenges.Where(ch => (string)ch["PlayerId"] == c.Me.PlayFabId).ToList())
                old.Remove();
            challenges.Add(new JObject
            {
                { "PlayerId", c.Me.PlayFabId },
                { "ArenaId", arenaId },
                { "CreatedAt", Now },
                { "PlayerName", c.Arg("PlayerName") },
                { "SenderFbId", c.Arg("SenderFbIdId") }
            });
            target.ReadOnlyData["Challenges"] = challenges.ToString(Formatting.None);
            var name = string.IsNullOrEmpty(c.Arg("PlayerName")) ? "A friend" : c.Arg("PlayerName");
            Push(target, name + " challenges you!", new Dictionary<string, string> { { "FromId", c.Me.PlayFabId }, { "ArenaId", arenaId } });
            c.Log("challenge stored for " + target.PlayFabId + " in " + arenaId);
            return new { PushSent = true };
        }

        /// <summary>Removes the challenges the named player sent to the caller.</summary>
        private static object DeleteChallenge(Context c)
        {
            RemoveChallenges(c.Me, c.Arg("PlayerId"));
            return new { };
        }

        /// <summary>Removes the challenges the sender stored for the account.</summary>
        private static void RemoveChallenges(Account account, string sender)
        {
            var challenges = Challenges(account);
            foreach (var old in challenges.Where(ch => (string)ch["PlayerId"] == sender).ToList())
                old.Remove();
            account.ReadOnlyData["Challenges"] = challenges.ToString(Formatting.None);
        }

        /// <summary>Tells each listed friend (a push) that the player is online; one status per friend.</summary>
        private static object BroadcastOnlineVer2(Context c)
        {
            var status = new List<bool>();
            var name = string.IsNullOrEmpty(c.Arg("PlayerName")) ? "A friend" : c.Arg("PlayerName");
            var friends = c.Args["Friends"] as JArray ?? new JArray();
            foreach (var friend in friends)
            {
                var account = c.Tx.Get((string)friend["PlayfabId"]);
                if (account == null || account.PlayFabId == c.Me.PlayFabId)
                {
                    status.Add(false);
                    continue;
                }
                Push(account, name + " is online", new Dictionary<string, string> { { "FromId", c.Me.PlayFabId }, { "FbId", c.Arg("FbId") } });
                status.Add(true);
            }
            return new { status };
        }

        private static object GetPlayerInfo(Context c)
        {
            var account = c.Tx.Get(c.Arg("PlayerId"));
            if (account == null)
                return null;
            return new { SC = account.Currency("SC"), Level = Level(account) };
        }

        /// <summary>
        /// A coupon (Catalog.json "Coupons": code → item ids) grants its items once.
        /// status: 1 used, 2 no such code, 3 already owned, 4 granted.
        /// </summary>
        private static object RedeemCoupon(Context c)
        {
            var code = c.Arg("Coupon");
            List<string> itemIds;
            if (code == null || !TitleContent.Coupons.TryGetValue(code, out itemIds))
                return new { status = 2, items = new List<ItemInstance>() };
            if (c.Tx.Title.UsedCoupons.Contains(code))
                return new { status = 1, items = new List<ItemInstance>() };
            if (itemIds.All(id => c.Me.Inventory.Any(i => i.ItemId == id)))
                return new { status = 3, items = new List<ItemInstance>() };
            c.Tx.Title.UsedCoupons.Add(code);
            var items = new List<ItemInstance>();
            foreach (var id in itemIds)
            {
                var item = TitleContent.FindItem(id);
                if (item != null)
                    items.AddRange(Backend.Grant(c.Me, item, null, 0, null));
            }
            c.Log("coupon " + code + " redeemed");
            return new { status = 4, items };
        }
    }
}
