// Stand-in for the Localization package (com.unity.localization): only what the game calls.
// String tables: Assets/Localization/<Table>.json = {"en":{"Key":"text",...},"es":{...}}; locales and the saved-locale key in Locales.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization.Tables
{
    /// <summary>
    /// Serves localized text from JSON files: LocalizationSettings reads every locale and table
    /// once on first use, LocalizedStringDatabase looks an entry up in the selected locale, and
    /// LocalizeStringEvent rewrites its text each time SelectedLocaleChanged fires.
    /// </summary>
    [Serializable]
    public struct TableReference
    {
        [SerializeField] string m_TableCollectionName;
        public string TableCollectionName => m_TableCollectionName ?? "";
        public static implicit operator TableReference(string name) => new TableReference { m_TableCollectionName = name };
    }

    [Serializable]
    public struct TableEntryReference
    {
        [SerializeField] string m_Key;
        public string Key => m_Key ?? "";
        public static implicit operator TableEntryReference(string key) => new TableEntryReference { m_Key = key };
    }
}

namespace UnityEngine.Localization
{
    [Serializable]
    public struct LocaleIdentifier
    {
        [SerializeField] string m_Code;
        public LocaleIdentifier(string code) { m_Code = code; }
        public string Code => m_Code;
    }

    public class Locale : ScriptableObject
    {
        [SerializeField] LocaleIdentifier m_Identifier;
        public LocaleIdentifier Identifier { get => m_Identifier; set => m_Identifier = value; }
        internal Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();
    }

    [Serializable]
    public class LocalizedString
    {
        [SerializeField] TableReference table;
        [SerializeField] TableEntryReference entry;

        public LocalizedString() { }
        public LocalizedString(TableReference tableReference, TableEntryReference entryReference) { table = tableReference; entry = entryReference; }

        public IList<object> Arguments { get; set; }
        public bool IsEmpty => table.TableCollectionName.Length == 0 || entry.Key.Length == 0;

        public string GetLocalizedString() =>
            IsEmpty ? "" : LocalizationSettings.StringDatabase.GetLocalizedString(table, entry, Arguments);
    }
}

namespace UnityEngine.Localization.Settings
{
    public interface ILocalesProvider
    {
        List<Locale> Locales { get; }
    }

    public class LocalizationSettings
    {
        sealed class LocalesProvider : ILocalesProvider { public List<Locale> Locales { get; } = new List<Locale>(); }

        static LocalesProvider provider;
        static Locale selected;
        static readonly LocalizedStringDatabase database = new LocalizedStringDatabase();

        public static ILocalesProvider AvailableLocales => Load();
        public static LocalizedStringDatabase StringDatabase => database;
        internal static event Action<Locale> SelectedLocaleChanged;

        public static Locale SelectedLocale
        {
            get { Load(); return selected; }
            set
            {
                Load();
                if (value == null || value == selected) return;
                selected = value;
                SelectedLocaleChanged?.Invoke(value);
            }
        }

        /// <summary>Forgets the tables and the selection: they are read again on next use.</summary>
        internal static void Reset() { provider = null; selected = null; }

        // Locales.json lists the locales (code: name), ordered by code, and the PlayerPrefs key of the startup selector:
        // the saved locale is selected, else "en" (else the first).
        // Every other file is one string table: <Table>.json = {"en":{"Key":"text",...},"es":{...}}.
        static LocalesProvider Load()
        {
            // Every table is read synchronously on first access and kept until Reset, whereas the
            // package loads its tables asynchronously through Addressables.
            if (provider != null) return provider;
            provider = new LocalesProvider();
            var dir = Path.Combine(Resources.AssetsRoot, "Localization");
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            var localesFile = Path.Combine(dir, "Locales.json");
            if (!File.Exists(localesFile)) return provider;
            string saved;
            using (var doc = JsonDocument.Parse(File.ReadAllText(localesFile), options))
            {
                foreach (var l in doc.RootElement.GetProperty("Locales").EnumerateObject().OrderBy(l => l.Name, StringComparer.Ordinal))
                    provider.Locales.Add(new Locale { Identifier = new LocaleIdentifier(l.Name), name = l.Value.GetString() });
                saved = PlayerPrefs.GetString(doc.RootElement.GetProperty("PlayerPrefKey").GetString(), "");
            }
            foreach (var file in Directory.GetFiles(dir, "*.json").Where(f => f != localesFile))
            {
                try
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(file), options);
                    foreach (var l in doc.RootElement.EnumerateObject())
                    {
                        var locale = provider.Locales.FirstOrDefault(x => x.Identifier.Code == l.Name);
                        if (locale != null) locale.tables[Path.GetFileNameWithoutExtension(file)] =
                            l.Value.EnumerateObject().ToDictionary(e => e.Name, e => e.Value.GetString());
                    }
                }
                catch (Exception e) { Debug.LogError($"Localization: cannot read {file}: {e.Message}"); }
            }
            selected = provider.Locales.FirstOrDefault(l => l.Identifier.Code == saved)
                ?? provider.Locales.FirstOrDefault(l => l.Identifier.Code == "en") ?? provider.Locales.FirstOrDefault();
            return provider;
        }
    }

    public class LocalizedStringDatabase
    {
        /// <summary>
        /// Only bare indexes such as {0} are filled here; named placeholders, formats like {0:D2}
        /// and SmartFormat's plural or choose formatters stay as written, unlike in the package.
        /// </summary>
        static readonly Regex placeholder = new Regex(@"\{(\d+)\}");

        public string GetLocalizedString(TableReference tableReference, TableEntryReference tableEntryReference, Locale locale = null) =>
            GetLocalizedString(tableReference, tableEntryReference, null, locale);

        /// <summary>The entry's text in the locale (the selected one by default), smart placeholders filled from arguments.</summary>
        public string GetLocalizedString(TableReference tableReference, TableEntryReference tableEntryReference, IList<object> arguments, Locale locale = null)
        {
            locale ??= LocalizationSettings.SelectedLocale;
            string table = tableReference.TableCollectionName, key = tableEntryReference.Key;
            if (locale == null || !locale.tables.TryGetValue(table, out var entries) || !entries.TryGetValue(key, out var text) || text == null)
                return $"No translation found for '{key}' in {table}";
            // Smart strings: {0}, {1}... from the arguments; one past them stays as written.
            return arguments == null ? text : placeholder.Replace(text, m =>
                int.Parse(m.Groups[1].Value) is int i && i < arguments.Count ? arguments[i]?.ToString() ?? "" : m.Value);
        }
    }
}

namespace UnityEngine.Localization.Components
{
    /// <summary>Writes its string into the TMP_Text on the same object when enabled, when set and when the
    /// locale changes (the package raises a UnityEvent that a layout wires to the text).</summary>
    public class LocalizeStringEvent : MonoBehaviour
    {
        [SerializeField] LocalizedString m_StringReference = new LocalizedString();

        public LocalizedString StringReference
        {
            get => m_StringReference;
            set { m_StringReference = value; if (isActiveAndEnabled) RefreshString(); }
        }

        public void RefreshString()
        {
            var text = GetComponent<TMP_Text>();
            if (text != null && m_StringReference != null && !m_StringReference.IsEmpty) text.text = m_StringReference.GetLocalizedString();
        }

        void OnLocaleChanged(Locale locale)
        {
            if (this == null) LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
            else RefreshString();
        }
        internal override void EngineOnEnable() { LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged; RefreshString(); }
        internal override void EngineOnDisable() => LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
    }
}
