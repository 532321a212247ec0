/*
 * Supplies the behaviour graph (HsmData) for each player unit type: either a saved file the player
 * chose, or a built-in graph parsed from localized GraphML assets. Initialize parses the built-in
 * graphs for the active language, then a fallback graph, then sets DefaultPath. It re-parses the
 * built-in graphs whenever the translator's language changes. The chosen file for each unit type
 * is stored in the data service under a key built from DefaultPathPrefix plus the unit type. Get,
 * GetBehaviourPath and GetBehaviourName resolve that key through the save-info helper and fall
 * back to built-in data when the file is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.TranslatorService;
using Newtonsoft.Json.Linq;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.FsmConvertor;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using CR.DataService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.StateMachine
{
    public sealed class DefaultBehavioursDatabase : IInitializable, IDisposable, IDefaultBehavioursDatabase
    {
        /// <summary>
        /// Used both as the prefix of each per-unit data-service key and, after Initialize, as the
        /// value of DefaultPath, which marks a built-in behaviour.
        /// </summary>
        private const string DefaultPathPrefix = "DefaultSchemePath.";

        private readonly DefaultBehavioursDatabaseCollection _assetsCollection;
        private readonly ITranslator _translator;
        private readonly IXmlToHsmDataConvertor _xmlToHsmDataConvertor;
        private readonly IDataService _dataService;
        private readonly ISaveInfoHelper _saveInfoHelper;

        /// <summary>
        /// Built-in graphs for the current language, keyed by unit type; a later model with the
        /// same type overwrites an earlier one.
        /// </summary>
        private readonly Dictionary<PlayerUnitType, HsmData> _parsedHsmData = new Dictionary<PlayerUnitType, HsmData>();
        private HsmData _fallbackHsmData;

        public string DefaultPath { get; private set; }

        public DefaultBehavioursDatabase(DefaultBehavioursDatabaseCollection assetsCollection, ITranslator translator, 
            IXmlToHsmDataConvertor xmlToHsmDataConvertor, IDataService dataService, ISaveInfoHelper saveInfoHelper)
        {
            _assetsCollection = assetsCollection;
            _translator = translator;
            _xmlToHsmDataConvertor = xmlToHsmDataConvertor;
            _dataService = dataService;
            _saveInfoHelper = saveInfoHelper;
        }

        public void Initialize()
        {
            // The unit graphs are parsed before the fallback, and DefaultPath is set last, so
            // DefaultPath is empty until both parses succeed.
            ParseHsmData();
            InitializeFallbackModel();
            DefaultPath = DefaultPathPrefix;

            // Only the per-unit graphs are re-parsed on a language change; Dispose removes this
            // handler.
            _translator.LanguageChanged += ParseHsmData;
        }

        /// <summary>
        /// Tries the resolved saved path first; if the file cannot be loaded, returns the built-in
        /// graph paired with DefaultPath.
        /// </summary>
        public (HsmData, string) Get(PlayerUnitType type)
        {
            var path = GetBehaviourPath(type);
            if (TryGetSavedBehaviour(path, out var hsm))
                return (hsm, path);

            return (GetDefault(type), DefaultPath);
        }

        /// <summary>
        /// Returns the cached instance itself and overwrites its Name with the translated unit name
        /// on each call, so all callers share one object.
        /// </summary>
        public HsmData GetDefault(PlayerUnitType type)
        {
            if (_parsedHsmData.TryGetValue(type, out var data))
            {
                data.Name = _translator.GetUnitName(type);
                return data;
            }

            _fallbackHsmData.Name = _translator.GetUnitName(type);
            return _fallbackHsmData;
        }

        public void SaveDefaultBehaviour(PlayerUnitType unitType, string path) =>
            _dataService.Save(DefaultPathPrefix+unitType.ToString(), path);

        public string GetBehaviourPath(PlayerUnitType unitType)
        {
            // For a unit type named X the key is "DefaultSchemePath.X", the same key
            // SaveDefaultBehaviour writes.
            var programDataKey = DefaultPathPrefix + unitType.ToString();

            // Falls back when any of three checks fails: the key is absent, the stored string
            // cannot be resolved to save info, or the file no longer exists on disk.
            if (!_dataService.TryGet(programDataKey, out string savePath, String.Empty) ||
                !_saveInfoHelper.TryGetInfoFromPath(savePath, out SaveInfo info) ||
                !File.Exists(info.Path))
            {
                return DefaultPath;
            }
            else
            {
                return info.Path;
            }
        }

        public string GetDefaultBehaviourPath(PlayerUnitType unitType) =>
            DefaultPathPrefix + unitType.ToString();

        public string GetBehaviourName(PlayerUnitType unitType)
        {
            var programDataKey = DefaultPathPrefix + unitType.ToString();

            if (!_dataService.TryGet(programDataKey, out string savePath, String.Empty) ||
                !_saveInfoHelper.TryGetInfoFromPath(savePath, out SaveInfo info) ||
                !File.Exists(info.Path))
            {
                return _translator.GetUnitName(unitType);
            }
            else
            {
                return info.Name;
            }
        }

        public bool TryGetSavedBehaviour(string path, out HsmData data)
        {
            if (_saveInfoHelper.TryGetInfoFromPath(path, out var info) &&
                File.Exists(info.Path))
            {
                // DTDs are ignored and no resolver is set, so the reader does not fetch external
                // entities while loading the file.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (var reader = XmlReader.Create(info.Path, settings))
                {
                    var xml = XDocument.Load(reader);
                    data = _xmlToHsmDataConvertor.Convert(xml.Root);
                }
                // The loaded graph takes its display name from the save info, not from the XML.
                data.Name = info.Name;
                return true;
            }

            data = null;
            return false;
        }

        public void Dispose()
        {
            _translator.LanguageChanged -= ParseHsmData;
        }

        private void ParseHsmData()
        {
            // The indexer throws if the active language has no asset entry in the collection.
            foreach (var model in _assetsCollection.AssetsByLanguage[_translator.ActiveLanguage].Models)
            {
                string source = model.BehaviourGraphml.text;
                HsmData data = _xmlToHsmDataConvertor.Convert(source);

                _parsedHsmData[model.Type] = data;
            }
        }

        private void InitializeFallbackModel()
        {
            string fallback = _assetsCollection.AssetsByLanguage[_translator.ActiveLanguage]
                .FallbackBehaviourGraphml.text;
            HsmData value = _xmlToHsmDataConvertor.Convert(fallback);
            _fallbackHsmData = value;
        }
    }
}
