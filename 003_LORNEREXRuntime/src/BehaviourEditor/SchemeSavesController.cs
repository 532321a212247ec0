/*
 * Keeps the scheme save files and a cached list of them in step. Initialize creates the schemes
 * directory and scans it; Save, DeleteSave and each scan rebuild the list, which GetAvailableSaves
 * hands out directly, so callers see it change. Saving converts the editor graph to HSM data, then
 * to XML, adds metadata and writes a .graphml file; loading runs the reverse and rebuilds the
 * graph. Loading and overwriting take two steps: SelectSaveForLoad or MarkSaveForOverride stores
 * the target, and LoadSelectedSave or Save consumes it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using LORNEREX.Runtime.GameResults;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.FsmConvertor;
using BRAMENEX.DateTimeService;
using BRAMENEX.LogService;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
  public sealed class SchemeSavesController : IInitializable, ISchemeSavesController
  {
    /// <summary>
    /// When set, the next Save deletes this file before writing and then clears it.
    /// </summary>
    public SaveInfo SaveForOverride { get; private set; }

    private SaveInfo _saveForLoad;
    private string _nameOnLoad;
    private readonly IUnitSelectionController _unitSelectionController;
    private readonly ISchemeChangedProvider _schemeChangedProvider;
    private readonly IEditorToHsmConverter _editorToHsmConverter;
    private readonly IHsmDataToXmlConvertor _hsmDataToXmlConvertor;
    private readonly IXmlToHsmDataConvertor _xmlToHsmDataConvertor;
    private readonly IGraphNameProvider _graphNameProvider;
    private readonly IGraphBuilder _graphBuilder;
    private readonly ISaveInfoHelper _saveInfoHelper;
    private readonly IContextProvider _contextProvider;
    private readonly IBackendRequestsWrapper _requests;
    private readonly IGraphMetaDataInjector _metaDataInjector;
    private readonly IGraphContentProcessor _graphContentProcessor;
    private readonly IDateTimeProvider _dateTimeProvider;
    /// <summary>
    /// Saves from the last directory scan; cleared and refilled by UpdateAvailableSaves.
    /// </summary>
    private readonly List<SaveInfo> _saves = new List<SaveInfo>();

    /// <summary>
    /// A relative path, so exports land under the process's current working directory.
    /// </summary>
    private const string ShareDirectory = @"ExportedGraphs";

    public SchemeSavesController(IUnitSelectionController unitSelectionController,
      ISchemeChangedProvider schemeChangedProvider, IEditorToHsmConverter editorToHsmConverter,
      IHsmDataToXmlConvertor hsmDataToXmlConvertor, IXmlToHsmDataConvertor xmlToHsmDataConvertor,
      IGraphNameProvider graphNameProvider, IGraphBuilder graphBuilder, ISaveInfoHelper saveInfoHelper,
      IContextProvider contextProvider, IBackendRequestsWrapper requests, IGraphMetaDataInjector metaDataInjector,
      IGraphContentProcessor graphContentProcessor, IDateTimeProvider dateTimeProvider)
    {
      _unitSelectionController = unitSelectionController;
      _schemeChangedProvider = schemeChangedProvider;
      _editorToHsmConverter = editorToHsmConverter;
      _hsmDataToXmlConvertor = hsmDataToXmlConvertor;
      _xmlToHsmDataConvertor = xmlToHsmDataConvertor;
      _graphNameProvider = graphNameProvider;
      _graphBuilder = graphBuilder;
      _saveInfoHelper = saveInfoHelper;
      _contextProvider = contextProvider;
      _requests = requests;
      _metaDataInjector = metaDataInjector;
      _graphContentProcessor = graphContentProcessor;
      _dateTimeProvider = dateTimeProvider;
    }

    public void Initialize()
    {
      var directoryToCheck = SchemeSavesNames.SchemesDirectoryPath;
      if (!Directory.Exists(directoryToCheck))
      {
        Directory.CreateDirectory(directoryToCheck);
      }

      UpdateAvailableSaves();
    }

    public IReadOnlyList<SaveInfo> GetAvailableSaves()
    {
      return _saves;
    }

    public string Save(string name)
    {
      if (SaveForOverride != null)
      {
        // The old file is removed before CreateInfo picks a unique path, so the freed name can be
        // taken again.
        File.Delete(SaveForOverride.Path);
        SaveForOverride = null;
      }

      var unitType = _unitSelectionController.CurrentUnitType;
      var saveInfo = _saveInfoHelper.CreateInfo(unitType, name);
      var hsmData = _editorToHsmConverter.Convert();
      var document = _hsmDataToXmlConvertor.Convert(hsmData);
      _metaDataInjector.Inject(document);
      // Application.version must parse as a System.Version, e.g. 1.4.2, or Version.Parse throws;
      // the metadata name is the one from the SaveInfo, after it was made unique.
      var metaData = FillMetaData(Version.Parse(Application.version), saveInfo.UnitType, saveInfo.Date, saveInfo.Name);
      _metaDataInjector.SaveMetaData(document, metaData);
      document.Save(saveInfo.Path);

      // Rescanning adds the new file to the cached list before the changed flag is cleared and the
      // save is reported.
      UpdateAvailableSaves();
      _schemeChangedProvider.ClearChangedFlag();
      TrackSavedStatistic();
      return saveInfo.Path;
    }

    public void Share(string name)
    {
      var unitType = _unitSelectionController.CurrentUnitType;
      // Exports are named <name>_<unitType>.xml, and an existing file with that name is replaced.
      var fileName = $"{name}_{unitType}.xml";
      var resultPath = Path.Combine(ShareDirectory, fileName);
      
      if (!Directory.Exists(ShareDirectory))
      {
        Directory.CreateDirectory(ShareDirectory);
      }
      
      if (File.Exists(resultPath))
      {
        File.Delete(resultPath);
      }

      var hsmData = _editorToHsmConverter.Convert();
      var document = _hsmDataToXmlConvertor.Convert(hsmData);
      _metaDataInjector.Inject(document);
      var metaData = FillMetaData(Version.Parse(Application.version), unitType, _dateTimeProvider.Now, name);
      _metaDataInjector.SaveMetaData(document, metaData);
      document.Save(resultPath);

      // The path gets backslashes and loses any quotes, then is wrapped in quotes for
      // explorer.exe's /select argument, which opens the folder with the new file highlighted on
      // Windows.
      resultPath = resultPath.Replace("/", "\\");
      Process.Start("explorer.exe", "/select,\"" + resultPath.Replace("\"", string.Empty) + "\"");
    }

    public string LoadSelectedSave()
    {
      // Without a prior SelectSaveForLoad this logs an error and returns an empty string instead
      // of a path.
      if (_saveForLoad == null)
      {
        LogService.Log<SchemeSavesController>("Requested scheme loading. But no scheme selected. Aborting!",
          LogLevel.Error);
        return string.Empty;
      }

      var resultPath = _saveForLoad.Path;
      var document = XDocument.Load(_saveForLoad.Path);
      var hsmData = _xmlToHsmDataConvertor.Convert(document.Root);
      _graphBuilder.Build(hsmData);
      // Setting NameOnLoad too makes the next save statistic compare against the loaded name.
      _graphNameProvider.Name = _saveForLoad.Name;
      _graphNameProvider.NameOnLoad = _saveForLoad.Name;

      // The selection is used once; another load needs a new SelectSaveForLoad.
      _saveForLoad = null;
      
      _schemeChangedProvider.ClearChangedFlag();
      return resultPath;
    }

    public void MarkSaveForOverride(SaveInfo info)
    {
      SaveForOverride = info;
    }

    public void SelectSaveForLoad(SaveInfo info)
    {
      _saveForLoad = info;
    }

    public void DeleteSave(SaveInfo info)
    {
      // A null info or an already missing file is ignored, and no rescan happens.
      if (info == null || !File.Exists(info.Path))
      {
        return;
      }

      File.Delete(info.Path);
      UpdateAvailableSaves();
    }

    private void UpdateAvailableSaves()
    {
      _saves.Clear();
      var path = SchemeSavesNames.SchemesDirectoryPath;
      // Each file in the directory is tried; TryGetInfoFromPath filters out non-.graphml and
      // broken files, which are logged as warnings.
      var saves = Directory.GetFiles(path);
      foreach (var save in saves)
      {
        if (!_saveInfoHelper.TryGetInfoFromPath(save, out var info))
        {
          LogService.Log<SchemeSavesController>($"Can't parse file {save} as SaveInfo. Skip.", LogLevel.Warn);
          continue;
        }

        var document = XDocument.Load(save);
        // A copy taken before any change, so a backup holds the file's content as it was on disk.
        var clone = new XDocument(document); // For backup
        var appVersion = Version.Parse(Application.version);
        
        // A file without metadata gets it added, has its content processed when the running
        // version is at least the minimum, is backed up, and is moved to a path built from its
        // display name.
        if (!_metaDataInjector.ContainsMetaData(document))
        {
          _metaDataInjector.Inject(document);

          if (appVersion >= _graphContentProcessor.MinimalPlatformVersion)
          {
            _graphContentProcessor.Process(document);
          }

          var metaData = FillMetaData(appVersion, info.UnitType, info.Date, info.Name);
          CreateFileBackup(Path.GetFileName(info.Path), clone);
          var oldPath = info.Path;
          // E.g. a <type>_<ticks>.graphml file whose root names it Foo is moved to Foo.graphml or
          // a unique variant of it, keeping its original date.
          info = _saveInfoHelper.CreateInfo(info.UnitType, info.Name, info.Date);
          _metaDataInjector.SaveMetaData(document, metaData);
          // The file is renamed first, and the migrated document is then written over it.
          File.Move(oldPath, info.Path);
          document.Save(info.Path);
        }
        else
        {
          var isNeedToSave = false;
          var metaData = _metaDataInjector.GetMetaData(document);
          // platformVersion records which app version last wrote or processed the file.
          var oldPlatformVersion = Version.Parse(metaData["platformVersion"]);
          var fileName = Path.GetFileNameWithoutExtension(info.Path);
          
          // The metadata name follows the file name, so a file renamed on disk is written back
          // with its new name.
          if (fileName != metaData["name"])
          {
            // Overrides name in old save-files
            metaData["name"] = fileName;
            isNeedToSave = true;
          }
          
          // Content is reprocessed only when crossing the minimum: e.g. with minimum 1.5 and app
          // 1.6, a file marked 1.4 is processed and marked 1.6, while one marked 1.5 is left as
          // is.
          if (oldPlatformVersion < _graphContentProcessor.MinimalPlatformVersion && appVersion >= _graphContentProcessor.MinimalPlatformVersion)
          {
            _graphContentProcessor.Process(document);
            metaData["platformVersion"] = Application.version;
            CreateFileBackup(Path.GetFileName(info.Path), clone);
            isNeedToSave = true;
          }
          
          // Files are rewritten only when the name or the content changed.
          if (isNeedToSave)
          {
            _metaDataInjector.SaveMetaData(document, metaData);
            document.Save(info.Path);
          }
        }

        _saves.Add(info);
      }
    }

    private void TrackSavedStatistic()
    {
      var contextId = _contextProvider.GetContextId(CommonContextConstantNames.SaveProgram);
      // NameOnLoad moves to the current name, so later saves under the same name report no change.
      var isNameChanged = _graphNameProvider.NameOnLoad != _graphNameProvider.Name;
      _graphNameProvider.NameOnLoad = _graphNameProvider.Name;
      
      // Null statistic data is sent when the name did not change; otherwise name_changed is 1.
      JObject statisticData = null;
      
      if (isNameChanged)
      {
        statisticData = new JObject
        {
          ["name_changed"] = 1,
        };
      }
      
      _requests.StoreActivityData(contextId, statisticData, null, null);
    }

    private Dictionary<string, string> FillMetaData(Version platformVersion, PlayerUnitType unitType, DateTime creationDate, string name) =>
      new Dictionary<string, string>
      {
        ["platformVersion"] = platformVersion.ToString(),
        ["target"] = unitType.ToString(),
        ["creationDate"] = creationDate.ToString(System.Globalization.CultureInfo.InvariantCulture),
        ["name"] = name,
      };
    
    private void CreateFileBackup(string fileName, XDocument document)
    {
      if (!Directory.Exists(SchemeSavesNames.BackupsDirectoryPath))
      {
        Directory.CreateDirectory(SchemeSavesNames.BackupsDirectoryPath);
      }

      var path = Path.Combine(SchemeSavesNames.BackupsDirectoryPath, Path.GetFileName(fileName));
      // Only the first backup for a file name is kept; later ones are skipped rather than
      // overwriting it.
      if (File.Exists(path))
      {
        return;
      }

      using (var file = File.Create(path))
      {
        document.Save(file);
      }
    }
  }
}
