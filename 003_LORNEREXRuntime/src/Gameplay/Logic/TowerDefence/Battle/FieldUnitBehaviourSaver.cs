/*
 * Stores and loads custom unit behaviour graphs as GraphML files in the unit schemes directory.
 * Saving converts a robot's state machine to XML, injects metadata and writes it under a fresh
 * GUID file name, returning the path for the caller to keep. Loading returns the unit type's
 * default graph when the unit uses the default or its file is missing. After each game save, files
 * in the directory not referenced by any stored unit path are deleted. Initialize must run to hook
 * that cleanup and create the directory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.StateMachine;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.FsmConvertor;
using LORNEREX.Runtime.StateMachine.Unit;
using BRAMENEX.DateTimeService;
using BRAMENEX.LogService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle
{
    public sealed class FieldUnitBehaviourSaver : IInitializable, IFieldUnitBehaviourSaver, IDisposable
    {
        private readonly SavesService _savesService;
        private readonly IHsmDataToXmlConvertor _hsmDataToXmlConvertor;
        private readonly IDefaultBehavioursDatabase _defaultBehavioursDatabase;
        private readonly IXmlToHsmDataConvertor _xmlToHsmDataConvertor;
        private readonly IGraphMetaDataInjector _metaDataInjector;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly HashSet<string> _unitsPath = new HashSet<string>();

        public FieldUnitBehaviourSaver(
            SavesService savesService,
            IHsmDataToXmlConvertor hsmDataToXmlConvertor,
            IDefaultBehavioursDatabase defaultBehavioursDatabase,
            IXmlToHsmDataConvertor xmlToHsmDataConvertor,
            IGraphMetaDataInjector metaDataInjector, 
            IDateTimeProvider dateTimeProvider)
        {
            _savesService = savesService;
            _hsmDataToXmlConvertor = hsmDataToXmlConvertor;
            _defaultBehavioursDatabase = defaultBehavioursDatabase;
            _xmlToHsmDataConvertor = xmlToHsmDataConvertor;
            _metaDataInjector = metaDataInjector;
            _dateTimeProvider = dateTimeProvider;
        }

        public void Initialize()
        {
            _savesService.AfterSave += CleanupObsoleteFiles;

            string folderName = SchemeSavesNames.UnitSchemesDirectoryPath;

            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }
        }

        public string SaveUnitBehaviour(Robot robot, PlayerUnitType type)
        {
            // Default graphs are never written, and the empty path stands in for them in the
            // caller's unit info.
            if (robot.HsmIsDefault)
            {
                return string.Empty;
            }

            const string fileName = "Unit";

            XDocument document = _hsmDataToXmlConvertor.Convert(robot.Hsm);

            _metaDataInjector.Inject(document);
            Dictionary<string, string> metaData = new()
            {
                ["platformVersion"] = Application.version,
                ["creationDate"] =
                    _dateTimeProvider.Now.ToString(CultureInfo.InvariantCulture),
                ["name"] = robot.Hsm.Name,
                ["target"] = type.ToString(),
            };
            _metaDataInjector.SaveMetaData(document, metaData);


            // A new GUID for every save means repeated saves of the same robot create separate
            // files. Files no longer referenced are removed by the cleanup.
            Guid guid = Guid.NewGuid();
            string docName = fileName + '_' + guid + ".graphml";
            string path = Path.Join(SchemeSavesNames.UnitSchemesDirectoryPath, docName);

            document.Save(path);

            return path;
        }

        public HsmData Load(PlayerUnitInfo info)
        {
            // The default is fetched first so both the default-unit case and the missing-file case
            // can return it.
            HsmData defaultBehaviour = _defaultBehavioursDatabase.GetDefault(info.Type);
            if (info.IsDefaultHsm)
            {
                return defaultBehaviour;
            }

            if (!File.Exists(info.HsmPath))
            {
                LogService.Log<FieldUnitBehaviourSaver>(
                    "Can't find non default unit behaviour. File is missing. Path: `" + info.HsmPath + "`.",
                    LogLevel.Error);
                return defaultBehaviour;
            }

            // The reader refuses DTDs and external resolution and drops whitespace, so only the
            // plain element tree reaches the converter.
            XmlReaderSettings readerSettings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
                IgnoreWhitespace = true
            };

            XDocument doc;
            using (XmlReader reader = XmlReader.Create(info.HsmPath, readerSettings))
            {
                doc = XDocument.Load(reader);
            }

            return _xmlToHsmDataConvertor.Convert(doc.Root);
        }

        private void CleanupObsoleteFiles()
        {
            var folderName = SchemeSavesNames.UnitSchemesDirectoryPath;
            if (!Directory.Exists(folderName))
            {
                return;
            }

            // Collects paths referenced by every stored game info, not just the current one, so
            // files used by earlier game infos are kept.
            _unitsPath.Clear();
            foreach (GameInfo gameInfo in _savesService.PlayerInfo.GameInfos)
            {
                foreach (PlayerUnitInfo unitInfo in gameInfo.PlayerUnitsInfo)
                {
                    _unitsPath.Add(unitInfo.HsmPath);
                }
            }

            var files = Directory.GetFiles(folderName);
            foreach (var file in files)
            {
                // Paths are compared as exact strings, so a stored path must match the form
                // GetFiles returns for the same folder. The Path.Join result in SaveUnitBehaviour
                // is built from that folder; any file not matching a stored path is deleted.
                if (!_unitsPath.Contains(file))
                {
                    File.Delete(file);
                }
            }
        }

        public void Dispose()
        {
            if (_savesService != null) _savesService.AfterSave -= CleanupObsoleteFiles;
        }
    }
}
