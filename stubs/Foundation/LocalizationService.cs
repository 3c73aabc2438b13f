// Stand-in for the Foundation library's LocalizationService (outside code, with the game's two additions Get(key, bool) and SetLanguage): texts per language read from Resources/Localization/<language>/*.txt.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Foundation
{
    [Serializable]
    public class LanguageInfo
    {
        /// <summary>Shown name, from the key "Language.Name" of that language's files.</summary>
        public string Name;
        /// <summary>Two-letter code and folder name: "en", "pl", "pt".</summary>
        public string Abbreviation;

        public override string ToString()
        {
            return Abbreviation;
        }
    }

    /// <summary>
    /// Each language is a folder Resources/Localization/&lt;code&gt; (copied next to the program by the
    /// build) of text files with one "key=value" a line ("#" starts a comment line, "\n" in a value is a
    /// line break). The file name without ".txt" is the group that GetFromFile names; Get looks in every
    /// file. A key missing in the language falls back to English, then to the key itself. The chosen
    /// language is remembered in PlayerPrefs.
    /// </summary>
    public class LocalizationService
    {
        public const string DefaultLanguage = "en";
        private const string PrefsKey = "LocalizationService.Language";

        private static LocalizationService _instance;

        public static LocalizationService Instance
        {
            get { return _instance ?? (_instance = new LocalizationService()); }
        }

        public static event Action<LocalizationService> OnLanguageChanged;

        private Dictionary<string, Dictionary<string, string>> _files = new Dictionary<string, Dictionary<string, string>>();
        private Dictionary<string, string> _all = new Dictionary<string, string>();
        private Dictionary<string, Dictionary<string, string>> _fallbackFiles;
        private Dictionary<string, string> _fallbackAll;
        private readonly HashSet<string> _reported = new HashSet<string>();

        public LanguageInfo Language { get; private set; }

        private LocalizationService()
        {
            var saved = PlayerPrefs.GetString(PrefsKey, DefaultLanguage);
            Load(HasLanguage(saved) ? saved : DefaultLanguage);
        }

        public string Get(string key)
        {
            return Get(key, true);
        }

        /// <summary>
        /// The text of key in the current language. With warnIfMissing false a missing key is not
        /// reported (the game passes false for its update dialog).
        /// </summary>
        public string Get(string key, bool warnIfMissing)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            string value;
            if (_all.TryGetValue(key, out value) || (_fallbackAll != null && _fallbackAll.TryGetValue(key, out value)))
            {
                return value;
            }
            if (warnIfMissing)
            {
                ReportMissing(key);
            }
            return key;
        }

        /// <summary>
        /// The text of key in one file (group) of the current language; a file that does not exist falls
        /// back to Get(key).
        /// </summary>
        public string GetFromFile(string file, string key)
        {
            if (string.IsNullOrEmpty(file))
            {
                return Get(key);
            }
            Dictionary<string, string> texts;
            string value;
            bool fileFound = false;
            if (_files.TryGetValue(file, out texts))
            {
                fileFound = true;
                if (texts.TryGetValue(key ?? string.Empty, out value))
                {
                    return value;
                }
            }
            if (_fallbackFiles != null && _fallbackFiles.TryGetValue(file, out texts))
            {
                fileFound = true;
                if (texts.TryGetValue(key ?? string.Empty, out value))
                {
                    return value;
                }
            }
            if (!fileFound)
            {
                return Get(key);
            }
            ReportMissing(file + "/" + key);
            return key;
        }

        /// <summary>
        /// Switches to the language with that code ("en", "pl", "pt"), remembers it and tells every
        /// listener. An unknown code is reported and changes nothing.
        /// </summary>
        public void SetLanguage(string abbreviation)
        {
            if (string.IsNullOrEmpty(abbreviation) || !HasLanguage(abbreviation))
            {
                Debug.LogWarning("[LocalizationService] no texts for language " + abbreviation);
                return;
            }
            Load(abbreviation);
            PlayerPrefs.SetString(PrefsKey, abbreviation);
            PlayerPrefs.Save();
            Console.WriteLine("[LocalizationService] language " + abbreviation);

            var handlers = OnLanguageChanged;
            if (handlers == null)
            {
                return;
            }
            // One failing listener (an object left from an earlier scene) does not stop the others.
            foreach (Action<LocalizationService> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(this);
                }
                catch (Exception e)
                {
                    Debug.LogError("[LocalizationService] language change listener failed: " + e);
                }
            }
        }

        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources", "Localization"); }
        }

        private static bool HasLanguage(string abbreviation)
        {
            return !string.IsNullOrEmpty(abbreviation)
                && abbreviation.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && Directory.Exists(Path.Combine(Root, abbreviation));
        }

        private void Load(string abbreviation)
        {
            ReadLanguage(abbreviation, out _files, out _all);
            if (abbreviation == DefaultLanguage)
            {
                _fallbackFiles = null;
                _fallbackAll = null;
            }
            else
            {
                ReadLanguage(DefaultLanguage, out _fallbackFiles, out _fallbackAll);
            }
            string name;
            Language = new LanguageInfo
            {
                Abbreviation = abbreviation,
                Name = _all.TryGetValue("Language.Name", out name) ? name : abbreviation
            };
            _reported.Clear();
        }

        private static void ReadLanguage(string abbreviation, out Dictionary<string, Dictionary<string, string>> files, out Dictionary<string, string> all)
        {
            files = new Dictionary<string, Dictionary<string, string>>(StringComparer.Ordinal);
            all = new Dictionary<string, string>(StringComparer.Ordinal);
            var dir = Path.Combine(Root, abbreviation);
            if (!Directory.Exists(dir))
            {
                Debug.LogWarning("[LocalizationService] missing folder " + dir);
                return;
            }
            var paths = Directory.GetFiles(dir, "*.txt");
            Array.Sort(paths, StringComparer.Ordinal);
            foreach (var path in paths)
            {
                var texts = new Dictionary<string, string>(StringComparer.Ordinal);
                foreach (var rawLine in File.ReadAllLines(path))
                {
                    var line = rawLine.Trim();
                    if (line.Length == 0 || line[0] == '#')
                    {
                        continue;
                    }
                    int split = line.IndexOf('=');
                    if (split <= 0)
                    {
                        continue;
                    }
                    var key = line.Substring(0, split).Trim();
                    var value = line.Substring(split + 1).Trim().Replace("\\n", "\n");
                    texts[key] = value;
                    all[key] = value;
                }
                files[Path.GetFileNameWithoutExtension(path)] = texts;
            }
        }

        private void ReportMissing(string key)
        {
            if (_reported.Add(key))
            {
                Debug.LogWarning("[LocalizationService] no text for " + key + " (" + Language.Abbreviation + ")");
            }
        }
    }
}
