/*
 * Builds SaveInfo records for scheme files, either for a new save or by reading an existing file.
 * CreateInfo makes a path in the schemes directory from the save name and takes the final name
 * back from that path. TryGetInfoFromPath accepts only existing, well-formed .graphml files and
 * reads their type and date from the injected metadata or, for files without it, from a
 * <type>_<ticks> file name.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.StateMachine.FsmConvertor;
using LORNEREX.Runtime.Utils;
using BRAMENEX.DateTimeService;
using UnityEngine;

namespace LORNEREX.Runtime.BehaviourEditor
{
  public sealed class SaveInfoHelper : ISaveInfoHelper
  {
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly XmlNames _xmlNames;
    private readonly IGraphMetaDataInjector _metaDataInjector;

    public SaveInfoHelper(IDateTimeProvider dateTimeProvider, IGraphMetaDataInjector metaDataInjector)
    {
      _dateTimeProvider = dateTimeProvider;
      _metaDataInjector = metaDataInjector;
      _xmlNames = new XmlNames();
    }

    public SaveInfo CreateInfo(PlayerUnitType unitType, string saveName, DateTime dateTime = default)
    {
      // A default date means now; SchemeSavesController passes the original date instead when it
      // moves an older file.
      if (dateTime == default)
      {
        dateTime = _dateTimeProvider.Now;
      }

      var resultPath = Path.Join(SchemeSavesNames.SchemesDirectoryPath, saveName + ".graphml");
      resultPath = FileNameUtils.GetUniqueFilePath(resultPath);
      // The name is read back from the final path, so whatever GetUniqueFilePath changes in the
      // path also shows in the save's name.
      var fileName = Path.GetFileNameWithoutExtension(resultPath);

      var info = new SaveInfo(resultPath, fileName, unitType, dateTime);
      return info;
    }

    public bool TryGetInfoFromPath(string savePath, out SaveInfo info)
    {
      info = null;

      if (!File.Exists(savePath))
      {
        return false;
      }

      // The comparison is exact, so an upper-case extension such as .GRAPHML is rejected.
      if (Path.GetExtension(savePath) != ".graphml")
      {
        return false;
      }
      
      var fileName = Path.GetFileNameWithoutExtension(savePath);
      // Loads the whole XML; a malformed file is rejected.
      System.Xml.Linq.XDocument document;
      try
      {
        document = System.Xml.Linq.XDocument.Load(savePath);
      }
      catch (System.Xml.XmlException)
      {
        return false;
      }
      var root = document.Root;
      
      if (_metaDataInjector.ContainsMetaData(document))
      {
        var metaData = _metaDataInjector.GetMetaData(document);

        // All three keys must be present; the stored name is only checked here, while the SaveInfo
        // takes its name from the file name.
        if (!metaData.TryGetValue("creationDate", out var creationDateString)
            || !metaData.TryGetValue("target", out var targetString)
            || !metaData.TryGetValue("name", out var rawName))
        {
          return false;
        }

        // Dates are parsed with the invariant culture, matching how SchemeSavesController writes
        // creationDate.
        if (!DateTime.TryParse(creationDateString, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
        {
          return false;
        }

        if (!Enum.TryParse(targetString, out PlayerUnitType parsedUnitType))
        {
          return false;
        }

        info = new SaveInfo(savePath, fileName, parsedUnitType, date);
      }
      else
      {
        // Files without metadata must be named <type>_<ticks>; a name with any other number of
        // underscores, e.g. A_B_123, splits into three parts and is rejected.
        var splitFileName = fileName.Split("_");
        if (splitFileName.Length != 2 ||
            !Enum.TryParse(splitFileName[0], out PlayerUnitType parsedUnitType) ||
            !long.TryParse(splitFileName[1], out var creationTicks))
        {
          return false;
        }

        var date = new DateTime(creationTicks);
        // The display name comes from the root's scheme-name attribute, falling back to the unit
        // type's name when it is missing or empty.
        var rawName = root.Attribute(_xmlNames.SchemeName)?.Value;
        if (string.IsNullOrEmpty(rawName))
        {
          rawName = parsedUnitType.ToString();
        }

        info = new SaveInfo(savePath, rawName, parsedUnitType, date);
      }

      return true;
    }
  }
}
