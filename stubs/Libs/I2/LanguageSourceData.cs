// Stand-in for I2 Localization (I2.Loc): a language source (languages and terms) read from a plain JSON data file. Not the real library.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace I2.Loc
{
    [Serializable]
    public class LanguageData
    {
        public string Name;
        public string Code;
    }

    /// <summary>
    /// Languages and the translation of each term per language code. Built from JSON of the form
    /// {"languages":[{"name":"Russian","code":"ru"},...], "terms":{"Term/Key":{"ru":"...","en":"..."}}}.
    /// </summary>
    public class LanguageSourceData
    {
        public List<LanguageData> mLanguages = new List<LanguageData>();
        /// <summary>Term → (language code → text).</summary>
        public Dictionary<string, Dictionary<string, string>> Terms = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>Index in mLanguages of a language given by name (or code); -1 if absent.</summary>
        public int GetLanguageIndex(string language, bool AllowDiscartingRegion = true, bool SkipDisabled = true)
        {
            if (string.IsNullOrEmpty(language))
                return -1;
            for (int i = 0; i < mLanguages.Count; i++)
                if (string.Equals(mLanguages[i].Name, language, StringComparison.OrdinalIgnoreCase))
                    return i;
            for (int i = 0; i < mLanguages.Count; i++)
                if (string.Equals(mLanguages[i].Code, language, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        /// <summary>Index in mLanguages of a language code; -1 if absent.</summary>
        public int GetLanguageIndexFromCode(string code)
        {
            for (int i = 0; i < mLanguages.Count; i++)
                if (string.Equals(mLanguages[i].Code, code, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        /// <summary>True if the term has a non-empty text for the language code.</summary>
        public bool TryGetTranslation(string term, string languageCode, out string translation)
        {
            translation = null;
            if (term == null || languageCode == null || !Terms.TryGetValue(term, out var byCode))
                return false;
            if (!byCode.TryGetValue(languageCode, out translation))
            {
                foreach (var pair in byCode)
                {
                    if (string.Equals(pair.Key, languageCode, StringComparison.OrdinalIgnoreCase))
                    {
                        translation = pair.Value;
                        break;
                    }
                }
            }
            if (string.IsNullOrEmpty(translation))
            {
                translation = null;
                return false;
            }
            return true;
        }

        /// <summary>Stand-in: a source from the JSON text above. With no "languages", Russian, English and Chinese (Simplified).</summary>
        public static LanguageSourceData FromJson(string json)
        {
            var source = new LanguageSourceData();
            JObject root = string.IsNullOrWhiteSpace(json) ? new JObject() : JObject.Parse(json);

            if (root["languages"] is JArray languages && languages.Count > 0)
            {
                foreach (JToken language in languages)
                    source.mLanguages.Add(new LanguageData
                    {
                        Name = (string)(language["name"] ?? language["Name"]),
                        Code = (string)(language["code"] ?? language["Code"]),
                    });
            }
            else
            {
                source.AddDefaultLanguages();
            }

            if (root["terms"] is JObject terms)
            {
                foreach (JProperty term in terms.Properties())
                {
                    var byCode = new Dictionary<string, string>();
                    if (term.Value is JObject texts)
                        foreach (JProperty text in texts.Properties())
                            byCode[text.Name] = text.Value.Type == JTokenType.Null ? null : (string)text.Value;
                    source.Terms[term.Name] = byCode;
                }
            }

            return source;
        }

        internal void AddDefaultLanguages()
        {
            mLanguages.Add(new LanguageData { Name = "Russian", Code = "ru" });
            mLanguages.Add(new LanguageData { Name = "English", Code = "en" });
            mLanguages.Add(new LanguageData { Name = "Chinese (Simplified)", Code = "zh-CN" });
        }
    }
}
