/*
 * Turns a unit's behaviour graph into a file whose path can be reported. A default behaviour
 * returns the database path and writes nothing. A custom graph is converted to XML, given
 * metadata, flattened into one line and written to the cache directory under its SHA-1 hash with a
 * .graphml extension. Identical content therefore maps to the same file name and overwrites it.
 * CleanupObsoleteCache removes the whole cache directory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.StateMachine;
using LORNEREX.Runtime.StateMachine.FsmConvertor;
using LORNEREX.Runtime.StateMachine.Unit;
using LORNEREX.Runtime.Utils;
using BRAMENEX.DateTimeService;
using UnityEngine;

namespace LORNEREX.Runtime.Statistics
{
    public sealed class UnitArtefactsCacheController : IUnitArtefactsCacheController
    {
        private readonly IHsmDataToXmlConvertor _hsmDataToXmlConvertor;
        private readonly IDefaultBehavioursDatabase _defaultBehavioursDatabase;
        private readonly IGraphMetaDataInjector _metaDataInjector;
        
        private readonly IDateTimeProvider _dateTimeProvider;

        public UnitArtefactsCacheController(IHsmDataToXmlConvertor hsmDataToXmlConvertor, IDefaultBehavioursDatabase defaultBehavioursDatabase,
                                            IGraphMetaDataInjector metaDataInjector, IDateTimeProvider dateTimeProvider)
        {
            _hsmDataToXmlConvertor = hsmDataToXmlConvertor;
            _defaultBehavioursDatabase = defaultBehavioursDatabase;
            _metaDataInjector = metaDataInjector;
            _dateTimeProvider = dateTimeProvider;
        }

        public string SaveUnitBehaviour(PlayerUnitType unitType, Robot robot)
        {
            // Default behaviours already have a stored file, so nothing is converted or written
            // for them.
            if (robot.HsmIsDefault) 
                return _defaultBehavioursDatabase.GetDefaultBehaviourPath(unitType);

            XDocument document = _hsmDataToXmlConvertor.Convert(robot.Hsm);
            
            _metaDataInjector.Inject(document);
            _metaDataInjector.SaveMetaData(document, new Dictionary<string, string>
            {
                ["platformVersion"] = Application.version,
                ["creationDate"] = _dateTimeProvider.Now.ToString(CultureInfo.InvariantCulture),
                ["target"] = unitType.ToString(),
                ["name"] = robot.Hsm.Name
            });
            
            // The hash is taken from the exact string written to disk, so the file name matches
            // its content.
            string xGraphContent = document.ToString(SaveOptions.DisableFormatting).RemoveNewLines();
            // Example: content hashing to abc… is saved as abc….graphml in the cache directory.
            string xGraphHash = HashUtils.Sha1(xGraphContent);

            if (!Directory.Exists(SchemeSavesNames.UnitArtefactsCacheDirectoryPath))
                Directory.CreateDirectory(SchemeSavesNames.UnitArtefactsCacheDirectoryPath);

            string assetName = xGraphHash + ".graphml";
            string assetCachePath = Path.Join(SchemeSavesNames.UnitArtefactsCacheDirectoryPath, assetName);
            File.WriteAllText(assetCachePath, xGraphContent);

            return assetCachePath;
        }

        public void CleanupObsoleteCache()
        {
            if (!Directory.Exists(SchemeSavesNames.UnitArtefactsCacheDirectoryPath))
                return;
            
            // Recursive delete: every cached graph file is removed, not only old ones.
            Directory.Delete(SchemeSavesNames.UnitArtefactsCacheDirectoryPath, true);
        }
    }
}
