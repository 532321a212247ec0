// Stand-in for I2 Localization (I2.Loc): LocalizationManager (current language, term lookup, language-change event). Not the real library.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace I2.Loc
{
    public delegate void OnLocalizeCallback();

    /// <summary>
    /// One language source, read on first use from &lt;AppContext.BaseDirectory&gt;/Resources/I2Languages.json (format:
    /// LanguageSourceData.FromJson); without that file: Russian, English, Chinese (Simplified) and no terms.
    /// The chosen language name is remembered under the "I2 Language" setting (PlayerPrefs) and restored at start-up.
    /// </summary>
    public static class LocalizationManager
    {
        public const string LanguageSettingKey = "I2 Language";

        private static List<LanguageSourceData> _sources;
        private static string _currentLanguage;
        private static string _currentLanguageCode;
        private static readonly List<Localize> ActiveLocalizes = new List<Localize>();
        private static readonly Dictionary<(Type, string), Object> TranslatedObjects = new Dictionary<(Type, string), Object>();

        /// <summary>Raised after a language change, once the live Localize components have been updated.</summary>
        public static event OnLocalizeCallback OnLocalizeEvent;

        public static List<LanguageSourceData> Sources
        {
            get
            {
                EnsureSources();
                return _sources;
            }
        }

        /// <summary>The current language's name, e.g. "Russian". Setting an unknown language is ignored with a warning.</summary>
        public static string CurrentLanguage
        {
            get
            {
                InitializeIfNeeded();
                return _currentLanguage;
            }
            set => SelectLanguage(value, byCode: false);
        }

        /// <summary>The current language's code, e.g. "ru". Setting an unknown code is ignored with a warning.</summary>
        public static string CurrentLanguageCode
        {
            get
            {
                InitializeIfNeeded();
                return _currentLanguageCode;
            }
            set => SelectLanguage(value, byCode: true);
        }

        /// <summary>Loads the source and, if no language is chosen yet, picks the remembered one or else the first.</summary>
        public static void InitializeIfNeeded()
        {
            EnsureSources();
            if (_currentLanguage != null)
                return;

            LanguageSourceData source = _sources[0];
            int index = source.GetLanguageIndex(PersistentStorage.GetSetting_String(LanguageSettingKey, string.Empty));
            if (index < 0 && source.mLanguages.Count > 0)
                index = 0;
            if (index >= 0)
            {
                _currentLanguage = source.mLanguages[index].Name;
                _currentLanguageCode = source.mLanguages[index].Code;
            }
        }

        /// <summary>
        /// The term's text in the current language, or in `language` (a name or a code) if given. False, with a null
        /// translation, when the term is unknown or has no text for that language. RTL and parameter options are ignored.
        /// </summary>
        public static bool TryGetTranslation(string term, out string translation, bool fixForRTL = true, int maxLineLengthForRTL = 0,
            bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string language = null)
        {
            InitializeIfNeeded();
            translation = null;
            if (string.IsNullOrEmpty(term))
                return false;

            foreach (LanguageSourceData source in _sources)
            {
                string code = _currentLanguageCode;
                if (!string.IsNullOrEmpty(language))
                {
                    int index = source.GetLanguageIndex(language);
                    code = index >= 0 ? source.mLanguages[index].Code : language;
                }

                if (source.TryGetTranslation(term, code, out translation))
                    return true;
            }

            return false;
        }

        /// <summary>The term's text (see TryGetTranslation), or null when there is none.</summary>
        public static string GetTranslation(string term, bool fixForRTL = true, int maxLineLengthForRTL = 0,
            bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string language = null)
        {
            return TryGetTranslation(term, out string translation, fixForRTL, maxLineLengthForRTL, ignoreRTLnumbers,
                applyParameters, localParametersRoot, language) ? translation : null;
        }

        /// <summary>
        /// The asset named by a translation: Resources.Load&lt;T&gt;(name), else a blank placeholder of T with that name
        /// (art is blank in the stand-in). The same object is returned for the same name. Null for an empty name.
        /// </summary>
        public static T GetTranslatedObject<T>(string objectName) where T : Object
        {
            if (string.IsNullOrEmpty(objectName))
                return null;
            if (TranslatedObjects.TryGetValue((typeof(T), objectName), out Object cached) && cached)
                return (T)cached;

            T asset = Resources.Load<T>(objectName);
            if (!asset)
            {
                asset = UnityEngine.StandIn.Placeholders.Create(typeof(T)) as T;
                if (asset)
                    asset.name = objectName;
            }

            TranslatedObjects[(typeof(T), objectName)] = asset;
            return asset;
        }

        /// <summary>Re-localizes every live Localize component, then raises OnLocalizeEvent.</summary>
        public static void LocalizeAll(bool force = false)
        {
            foreach (Localize localize in ActiveLocalizes.ToArray())
                if (localize)
                    localize.OnLocalize(force);
            OnLocalizeEvent?.Invoke();
        }

        /// <summary>
        /// Stand-in: forget the loaded source, the current language, the event's handlers and the live components
        /// (tests). With json, that text is used as the source instead of the data file.
        /// </summary>
        public static void StandInReset(string json = null)
        {
            _sources = json == null ? null : new List<LanguageSourceData> { LanguageSourceData.FromJson(json) };
            _currentLanguage = null;
            _currentLanguageCode = null;
            OnLocalizeEvent = null;
            ActiveLocalizes.Clear();
            TranslatedObjects.Clear();
        }

        internal static void Register(Localize localize)
        {
            if (!ActiveLocalizes.Contains(localize))
                ActiveLocalizes.Add(localize);
        }

        internal static void Unregister(Localize localize) => ActiveLocalizes.Remove(localize);

        private static void SelectLanguage(string value, bool byCode)
        {
            EnsureSources();
            LanguageSourceData source = _sources[0];
            int index = byCode ? source.GetLanguageIndexFromCode(value) : source.GetLanguageIndex(value);
            if (index < 0)
            {
                Debug.LogWarning($"[I2.Loc] Unknown language {(byCode ? "code " : "")}'{value}'");
                return;
            }

            LanguageData language = source.mLanguages[index];
            PersistentStorage.SetSetting_String(LanguageSettingKey, language.Name);
            if (_currentLanguage == language.Name && _currentLanguageCode == language.Code)
                return;

            _currentLanguage = language.Name;
            _currentLanguageCode = language.Code;
            LocalizeAll();
        }

        private static void EnsureSources()
        {
            if (_sources != null)
                return;

            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.json");
            LanguageSourceData source = null;
            if (File.Exists(path))
            {
                try
                {
                    source = LanguageSourceData.FromJson(File.ReadAllText(path));
                }
                catch (Exception e)
                {
                    Debug.LogError($"[I2.Loc] Can't read {path}: {e.Message}");
                }
            }

            if (source == null)
            {
                source = new LanguageSourceData();
                source.AddDefaultLanguages();
            }

            _sources = new List<LanguageSourceData> { source };
        }
    }
}
