// Stand-in for the PlayFab title's configuration (backend service): title data, catalog, stores and starting currencies from the JSON files in stubs/PlayFab/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab.StandIn
{
    /// <summary>
    /// TitleData.json: each key's value is JSON, served as its JSON text (a string value is
    /// served quoted, as the game parses every key as JSON). Catalog.json: the catalog version,
    /// the starting amounts of each virtual currency, the coupons and the items (CustomData may
    /// be written as an object; it is served as a string). Stores.json: store id → items with
    /// prices. NewPlayer.json: the data and statistics a new account starts with. Keys starting with "_" are comments.
    /// </summary>
    public static class TitleContent
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
        private static Dictionary<string, string> titleData;
        private static CatalogFile catalog;
        private static Dictionary<string, List<StoreItem>> stores;
        private static NewPlayerSeed newPlayer;

        /// <summary>What a new account starts with besides its currencies (NewPlayer.json).</summary>
        public class NewPlayerSeed
        {
            public Dictionary<string, string> UserData = new Dictionary<string, string>();
            public Dictionary<string, string> ReadOnlyData = new Dictionary<string, string>();
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
        }

        private class CatalogFile
        {
            public string CatalogVersion;
            public Dictionary<string, int> VirtualCurrencies = new Dictionary<string, int>();
            public Dictionary<string, List<string>> Coupons = new Dictionary<string, List<string>>();
            public List<JObject> Items = new List<JObject>();
            [JsonIgnore] public List<CatalogItem> Parsed;
        }

        public static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "stubs", "PlayFab"); }
        }

        // The starter pack's id is the game's own constant; the data files name it STARTER_PACK_ID.
        private static JObject Load(string name)
        {
            var path = Path.Combine(Folder, name);
            if (!File.Exists(path))
                throw new FileNotFoundException("Backend data file missing: " + path);
            using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(path).Replace("STARTER_PACK_ID", SpecialOfferManager.STARTER_PACK_ID))) { DateParseHandling = DateParseHandling.None })
                return JObject.Load(reader);
        }

        public static Dictionary<string, string> TitleData
        {
            get
            {
                if (titleData == null)
                    titleData = Load("TitleData.json").Properties()
                        .Where(p => !p.Name.StartsWith("_"))
                        .ToDictionary(p => p.Name, p => p.Value.ToString(Formatting.None));
                return titleData;
            }
        }

        /// <summary>A title-data key parsed into a type (null when absent).</summary>
        public static T Get<T>(string key) where T : class
        {
            string value;
            return TitleData.TryGetValue(key, out value) ? JsonConvert.DeserializeObject<T>(value, settings) : null;
        }

        private static CatalogFile CatalogData
        {
            get
            {
                if (catalog == null)
                {
                    var file = Load("Catalog.json").ToObject<CatalogFile>();
                    file.Parsed = file.Items.Select(item =>
                    {
                        var custom = item["CustomData"];
                        if (custom != null && custom.Type == JTokenType.Object)
                            item["CustomData"] = custom.ToString(Formatting.None);
                        var parsed = item.ToObject<CatalogItem>();
                        if (parsed.CatalogVersion == null) parsed.CatalogVersion = file.CatalogVersion;
                        return parsed;
                    }).ToList();
                    catalog = file;
                }
                return catalog;
            }
        }

        public static NewPlayerSeed NewPlayer
        {
            get { return newPlayer ?? (newPlayer = Load("NewPlayer.json").ToObject<NewPlayerSeed>()); }
        }

        public static string CatalogVersion { get { return CatalogData.CatalogVersion; } }

        public static List<CatalogItem> Catalog { get { return CatalogData.Parsed; } }

        public static Dictionary<string, int> StartingCurrencies { get { return CatalogData.VirtualCurrencies; } }

        public static Dictionary<string, List<string>> Coupons { get { return CatalogData.Coupons; } }

        public static CatalogItem FindItem(string itemId)
        {
            return Catalog.FirstOrDefault(item => item.ItemId == itemId);
        }

        /// <summary>The items of a store, or null when there is no such store.</summary>
        public static List<StoreItem> Store(string storeId)
        {
            if (stores == null)
                stores = Load("Stores.json").Properties()
                    .Where(p => !p.Name.StartsWith("_"))
                    .ToDictionary(p => p.Name, p => p.Value.ToObject<List<StoreItem>>());
            List<StoreItem> items;
            return storeId != null && stores.TryGetValue(storeId, out items) ? items : null;
        }

        /// <summary>Fresh copies for an answer, so the game never holds the backend's own objects.</summary>
        public static T Copy<T>(T value)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value, settings), settings);
        }
    }
}
