/*
 * Wraps the I2 Localization manager as an ITranslator: it picks the start language, looks up text
 * and audio, steps through languages, and raises a one-shot LanguageChanged notice. Zenject
 * invokes Initialize through IInitializable. Lookups that miss log a warning instead of throwing.
 * Language stepping only uses the first localization source.
 */
using I2.Loc;
using UnityEngine;
using Zenject;
using BRAMENEX.LogService;

namespace LORNEREX.Runtime.TranslatorService
{
    public class Translator : IInitializable, ITranslator
    {
        const string ChineseLanguageCode = "zh-CN";
        const string EnglishLanguageCode = "en";
        const string RussianLanguageCode = "ru";
        
        public event System.Action LanguageChanged;

        public void Initialize()
        {
            // Russian is forced only when nothing is stored under the I2 Language setting, and it
            // is assigned before InitializeIfNeeded runs. A stored choice is left untouched.
            if (string.IsNullOrEmpty(PersistentStorage.GetSetting_String("I2 Language", string.Empty)))
                LocalizationManager.CurrentLanguageCode = RussianLanguageCode;
            
            LocalizationManager.InitializeIfNeeded();
        }

        public string Get(string key, string language = null)
        {
            bool isKeyFound = LocalizationManager.TryGetTranslation(key, out string result, true, language: language);
            
            if (isKeyFound == false)
            {
                LogService.Log<Translator>($"Can't find translation for `{key}`.", LogLevel.Warn);
                // The editor shows the raw key; player builds get an empty string, which the
                // statistic views use as the signal to skip a row.
                return Application.isEditor ? key : string.Empty;
            }
            
            return result;
        }

        public AudioClip GetAudio(string key, string language = null)
        {
            bool isKeyFound = LocalizationManager.TryGetTranslation(key, out string result, true, language: language);

            if (isKeyFound == false)
            {
                LogService.Log<Translator>($"Can't find translation for object name `{key}`.", LogLevel.Warn);
                return null;
            }
            
            // The translated text serves as an asset name for resolving the clip. Unity's implicit
            // bool test also treats a destroyed object as missing.
            AudioClip clip = LocalizationManager.GetTranslatedObject<AudioClip>(result);

            if (!clip)
            {
                LogService.Log<Translator>($"Can't find object with name `{result}`.", LogLevel.Warn);
                return null;
            }
            
            return clip;
        }

        public void SelectNextLanguage()
        {
            var languages = LocalizationManager.Sources[0].mLanguages;
            int currentIndex = LocalizationManager.Sources[0].GetLanguageIndex(LocalizationManager.CurrentLanguage);
            // Adding the count before the modulo keeps the index in range at both ends. With three
            // languages, next from index 2 gives (3+3)%3 = 0, and previous from 0 gives (-1+3)%3 =
            // 2.
            int nextLanguageIndex = ((currentIndex + 1) + languages.Count) % languages.Count;

            // Subscribing before CurrentLanguage changes lets the following localize event reach
            // OnInternalLanguageChanged. That handler forwards it once and then unsubscribes
            // itself.
            LocalizationManager.OnLocalizeEvent += OnInternalLanguageChanged;
            
            LocalizationManager.CurrentLanguage = languages[nextLanguageIndex].Name;
        }
        
        public void SelectPreviousLanguage()
        {
            var languages = LocalizationManager.Sources[0].mLanguages;
            int currentIndex = LocalizationManager.Sources[0].GetLanguageIndex(LocalizationManager.CurrentLanguage);
            int nextLanguageIndex = ((currentIndex - 1) + languages.Count) % languages.Count;
            
            LocalizationManager.OnLocalizeEvent += OnInternalLanguageChanged;
            
            LocalizationManager.CurrentLanguage = languages[nextLanguageIndex].Name;
        }

        public string ActiveLanguage => LocalizationManager.CurrentLanguage;

        public bool IsActiveLanguageChinese => LocalizationManager.CurrentLanguageCode == ChineseLanguageCode;
        
        public bool IsActiveLanguageRussian => LocalizationManager.CurrentLanguageCode == RussianLanguageCode;

        private void OnInternalLanguageChanged()
        {
            LanguageChanged?.Invoke();
            LocalizationManager.OnLocalizeEvent -= OnInternalLanguageChanged;
        }
    }
}
