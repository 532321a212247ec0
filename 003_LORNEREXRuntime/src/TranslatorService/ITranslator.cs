/*
 * Looks up localized text and audio clips by key, with null as the default language argument. It
 * also steps forward or backward through languages, and offers a LanguageChanged event for
 * listeners.
 */
using System;
using UnityEngine;

namespace LORNEREX.Runtime.TranslatorService
{
    public interface ITranslator
    {
        event Action LanguageChanged;
        string Get(string key, string language = null);
        AudioClip GetAudio(string key, string language = null);
        void SelectNextLanguage();
        void SelectPreviousLanguage();
        string ActiveLanguage { get; }
        bool IsActiveLanguageChinese { get; }
        bool IsActiveLanguageRussian { get; }
    }
}
