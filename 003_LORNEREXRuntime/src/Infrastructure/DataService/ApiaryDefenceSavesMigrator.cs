/*
 * Carries a player's saves over from the earlier project named by OldProjectName into this one,
 * once per install: Migrate returns early when the completion flag exists, and each path through
 * it that finishes sets the flag through FinalizeMigration. On desktop it first copies old prefs
 * (a file on Linux, a registry key on Windows; other desktop systems skip this step), then
 * rewrites old .graphml schemes into the new data folder with metadata, tracking migrated files in
 * a record file. On mobile it reads the old save, its IV and scheme files from CommonStorage keys
 * into PlayerPrefs and scheme folders. Both paths end by writing the player id and secret back
 * when both exist.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.StateMachine.FsmConvertor;
using LORNEREX.Runtime.Utils;
using CommonStorage;
using BRAMENEX.LogService;
using UnityEngine;

namespace LORNEREX.Runtime.Infrastructure.DataService
{
    public sealed class ApiaryDefenceSavesMigrator
    {
        /// <summary>
        /// Public PlayerPrefs key; any stored value, not only 1, makes Migrate skip, since only
        /// HasKey is checked.
        /// </summary>
        public const string MigrationCompletedFlag = "apiary_defence_migration_completed";

        /// <summary>
        /// PlayerPrefs keys under which the mobile path stores the old save string and its IV.
        /// </summary>
        private const string SavePrefsKey = "DataService";
        private const string IvPrefsKey = "DataService_IV";

        /// <summary>
        /// Folder and registry key name of the old project; the new side uses
        /// Application.productName in its place.
        /// </summary>
        private const string OldProjectName = "Защита пасеки";
        /// <summary>
        /// Record file kept in the old project folder, one line per migrated scheme:
        /// name;write-time ticks;app version.
        /// </summary>
        private const string MigrationInfoFile = "migration-info";

        public static void Migrate()
        {
            // Checked first so that a completed migration returns before copying prefs or
            // rewriting any scheme.
            if (PlayerPrefs.HasKey(MigrationCompletedFlag))
            {
                return;
            }

            string oldPlayerId;
            string oldPlayerSecret;

            if (!Application.isMobilePlatform)
            {
                // The prefs copy (the registry on Windows, the prefs file on Linux) has to finish before playerID and playerSecret are read,
                // because those keys come from the old game's prefs.
                if (Application.platform == RuntimePlatform.LinuxPlayer)
                    MigrateLinuxPrefs();
                else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
                    MigrateWinPrefs();

                // Read after the prefs copy; TryGet yields an empty string, not null, for a
                // missing key, and RestoreUser then skips the write.
                PlayerPrefsStorage.TryGet("playerID", out string playerId);
                PlayerPrefsStorage.TryGet("playerSecret", out string playerSecret);

                // Scheme migration runs before RestoreUser and sets the completion flag itself, so
                // a throw inside it leaves the flag unset and the whole migration repeats on the
                // next launch.
                LoadOldDesktopSaves();
                RestoreUser(playerId, playerSecret);
            }
            else
            {
                LogService.Log<ApiaryDefenceSavesMigrator>("Mobile migration has been started", LogLevel.Debug);
                // No prefs copy happens on mobile, so the id and secret are read straight from the
                // current PlayerPrefs.
                PlayerPrefsStorage.TryGet("playerID", out oldPlayerId);
                PlayerPrefsStorage.TryGet("playerSecret", out oldPlayerSecret);

                // CommonStorage is initialised with this identifier before LoadOldAndroidSaves
                // reads any of its keys.
                CommonStorageController.Initialize(new[] { "org.privomex.velrevan" });

                LoadOldAndroidSaves();
                RestoreUser(oldPlayerId, oldPlayerSecret);
            }
        }

        /// <summary>
        /// Parses the prefs XML with a regex, matching the name, type and value of each pref.
        /// Strings are Base64-encoded UTF-8 text; ints and floats (with a dot, whatever the culture)
        /// are parsed directly. Other types are skipped.
        /// </summary>
        private static void MigrateLinuxPrefs()
        {
            // Both paths share one parent folder under ~/.config/unity3d; only the last folder
            // differs, the old project name versus the current product name.
            string oldPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "privomex", OldProjectName);
            string newPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "privomex", Application.productName);

            string oldPrefsPath = Path.Combine(oldPath, "prefs");
            string newPrefsPath = Path.Combine(newPath, "prefs");

            if (!File.Exists(oldPrefsPath))
            {
                return;
            }

            if (File.Exists(newPath))
            {
                File.Delete(newPrefsPath);
            }

            // The overwrite flag lets the copy replace an existing new prefs file; the new prefs
            // folder may not exist yet.
            Directory.CreateDirectory(newPath);
            File.Copy(oldPrefsPath, newPrefsPath, true);

            // The copied file is read back and each entry is set through the PlayerPrefs API, so
            // the values are in the running session's prefs before Save writes them out.
            string prefsContent = File.ReadAllText(newPrefsPath);

            RegexOptions regexOptions = RegexOptions.Multiline;
            // Group 1 is the key, group 2 the type and group 3 the raw value, e.g. <pref
            // name="level" type="int">3</pref> gives level, int and 3; without Singleline the dot
            // stops at line breaks, so a pref must sit on one line to match.
            string pattern = "name=\"(.*?)\".*?type=\"(.*?)\">(.*?)<\\/pref";
            UnityEngine.Debug.Log(Regex.Matches(prefsContent, pattern, regexOptions).Count);

            foreach (Match match in Regex.Matches(prefsContent, pattern, regexOptions))
            {
                switch (match.Groups[2].Value)
                {
                    case "int":
                        // Convert.ToInt32 uses the current culture and throws FormatException on a
                        // malformed value, which ends the copy partway; invalid Base64 below
                        // throws the same way.
                        PlayerPrefs.SetInt(match.Groups[1].Value, Convert.ToInt32(match.Groups[3].Value));
                        break;
                    case "string":
                        PlayerPrefs.SetString(match.Groups[1].Value, Encoding.UTF8.GetString(Convert.FromBase64String(match.Groups[3].Value)));
                        break;
                    case "float":
                        PlayerPrefs.SetFloat(match.Groups[1].Value, Convert.ToSingle(match.Groups[3].Value, CultureInfo.InvariantCulture));
                        break;
                }
            }

            PlayerPrefs.Save();
        }

        /// <summary>
        /// Duplicates the old registry key under the new product name with reg.exe: /s copies all
        /// subkeys and values and /f overwrites without prompting.
        /// </summary>
        private static void MigrateWinPrefs()
        {
            const string oldRegPathBase = "HKCU\\SOFTWARE\\privomex";

            string oldRegPath = oldRegPathBase + "\\" + OldProjectName;
            string newRegPath = oldRegPathBase + "\\" + Application.productName;

            // Built as copy "<base>\<old name>" "<base>\<product name>" /s /f, with each path
            // quoted because the old name contains a space.
            string copyCommand = $"copy \"{oldRegPath}\" \"{newRegPath}\" /s /f";

            using (Process process = new Process())
            {
                process.StartInfo.FileName = "reg.exe";
                process.StartInfo.Arguments = copyCommand;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;

                process.Start();
                // Blocks until reg.exe exits so the copied keys exist before Migrate reads the
                // player id.
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Writes the id and secret through PlayerPrefsStorage, which saves immediately, and only
        /// when both are non-empty, so a half pair never replaces either value.
        /// </summary>
        private static void RestoreUser(string playerId, string playerSecret)
        {
            if (!string.IsNullOrEmpty(playerId) && !string.IsNullOrEmpty(playerSecret))
            {
                PlayerPrefsStorage.Set("playerID", playerId);
                PlayerPrefsStorage.Set("playerSecret", playerSecret);
            }
        }

        private static void LoadOldAndroidSaves()
        {
            string gameStateData = CommonStorageController.Get("apiary_defence.prefs");
            string gameStateIv = CommonStorageController.Get("apiary_defence.iv");

            // Without both the save and its IV nothing else is read: the flag is set and no
            // schemes are restored.
            if (gameStateData.IsNullOrEmpty() || gameStateIv.IsNullOrEmpty())
            {
                FinalizeMigration();
                LogService.Log<ApiaryDefenceSavesMigrator>("Migration has been completed because there aren't any saves", LogLevel.Debug);
                return;
            }

            PlayerPrefs.SetString(SavePrefsKey, gameStateData);
            PlayerPrefs.SetString(IvPrefsKey, gameStateIv);

            if (!Directory.Exists(SchemeSavesNames.SchemesDirectoryPath))
            {
                Directory.CreateDirectory(SchemeSavesNames.SchemesDirectoryPath);
            }

            string schemesList = CommonStorageController.Get("apiary_defence.schemes_list");
            // The list is semicolon-separated; "a;b;" splits into "a", "b" and "", and the empty
            // entry is skipped below.
            string[] schemes = schemesList.Split(";");

            foreach (string scheme in schemes)
            {
                if (!scheme.IsNullOrEmpty())
                {
                    // Each entry becomes the file name, and its XML is fetched from the key
                    // apiary_defence.<entry>.
                    string schemePath = Path.Join(SchemeSavesNames.SchemesDirectoryPath, scheme);
                    string schemeXmlRaw = CommonStorageController.Get("apiary_defence." + scheme);

                    File.WriteAllText(schemePath, schemeXmlRaw);

                    string schemeName = CommonStorageController.Get("apiary_defence." + scheme + "_name");
                    // Maps the file name without extension to the scheme's display name;
                    // LoadOldDesktopSaves looks names up by this same PlayerPrefs convention.
                    PlayerPrefs.SetString(Path.GetFileNameWithoutExtension(schemePath), schemeName);
                }
            }

            if (!Directory.Exists(SchemeSavesNames.UnitSchemesDirectoryPath))
            {
                Directory.CreateDirectory(SchemeSavesNames.UnitSchemesDirectoryPath);
            }

            string unitSchemesList = CommonStorageController.Get("apiary_defence.unit_schemes_list");
            string[] unitSchemes = unitSchemesList.Split(";");

            foreach (string unitScheme in unitSchemes)
            {
                if (!unitScheme.IsNullOrEmpty())
                {
                    string unitSchemePath = Path.Join(SchemeSavesNames.UnitSchemesDirectoryPath, unitScheme);
                    // Unit schemes use the apiary_defence.unit_ prefix and get no name pref,
                    // unlike the schemes above.
                    string unitSchemeXmlRaw = CommonStorageController.Get("apiary_defence.unit_" + unitScheme);

                    File.WriteAllText(unitSchemePath, unitSchemeXmlRaw);
                }
            }

            FinalizeMigration();
        }

        /// <summary>
        /// Copies each .graphml scheme from the old UserSchemes folder into the new data folder,
        /// adding metadata and translating content where needed, and skips files unchanged since
        /// they were last recorded.
        /// </summary>
        private static void LoadOldDesktopSaves()
        {
            // The old project folder is a sibling of persistentDataPath: with persistentDataPath
            // ending in <company>/<product>, it is <company>/<old name>.
            string oldProjectVersionPath = Path.Combine(Directory.GetParent(Application.persistentDataPath).FullName, OldProjectName);
            string oldFilesDirectory = Path.Combine(oldProjectVersionPath, "UserSchemes");

            // With no old game folder or schemes folder there is nothing to migrate, and the flag is still set.
            if (!Directory.Exists(oldProjectVersionPath) || !Directory.Exists(oldFilesDirectory))
            {
                FinalizeMigration();
                return;
            }

            LogService.Log<ApiaryDefenceSavesMigrator>("Desktop migration has been started", LogLevel.Debug);
            
            // Maps file name without extension to the last write time and app version recorded
            // when that file was migrated.
            Dictionary<string, (DateTime LastWriteTime, Version Version)> migrationDataByFileName = ReadMigrationFile(oldProjectVersionPath, oldFilesDirectory);

            var xmlNames = new XmlNames();
            var graphContentTranslator = new GraphContentTranslator(xmlNames);
            var graphMetadataInjector = new GraphMetadataInjector(xmlNames);
            
            string newFilesDirectory = Path.Combine(Application.persistentDataPath, Path.GetFileName(oldFilesDirectory));

            if (!Directory.Exists(newFilesDirectory))
            {
                Directory.CreateDirectory(newFilesDirectory);
            }
            
            string[] files = Directory.GetFiles(oldFilesDirectory);

            foreach (string filePath in files)
            {
                // GetExtension includes the dot and the comparison is case-sensitive, so only
                // files ending exactly in .graphml are taken.
                if (Path.GetExtension(filePath) != ".graphml")
                {
                    continue;
                }

                var fileInfo = new FileInfo(filePath);
                string fileName = Path.GetFileNameWithoutExtension(filePath);
                
                // Application.version must parse as a System.Version such as 1.4.0; otherwise
                // Version.Parse throws and the migration stops without setting the flag.
                Version platformVersion = Version.Parse(Application.version);

                // DateTime equality compares ticks only, so the recorded time, rebuilt with
                // Unspecified kind, still matches the local LastWriteTime of an unchanged file.
                if (migrationDataByFileName.ContainsKey(fileName) && fileInfo.LastWriteTime == migrationDataByFileName[fileName].LastWriteTime)
                {
                    continue;
                }
                
                var xmlDocument = XDocument.Load(fileInfo.FullName);
                

                Dictionary<string, string> dataDict;
                
                // A scheme without metadata gets it injected, and its content is translated only
                // when this build is at or above the translator's minimum version.
                if (!graphMetadataInjector.ContainsMetaData(xmlDocument))
                {
                    graphMetadataInjector.Inject(xmlDocument);
                    
                    if (platformVersion >= graphContentTranslator.MinimalPlatformVersion)
                    {
                        graphContentTranslator.Process(xmlDocument);
                    }

                    dataDict = graphMetadataInjector.GetMetaData(xmlDocument);
                    dataDict["platformVersion"] = Application.version;
                    
                    // A name of the form <unit type>_<ticks>, split into exactly two parts,
                    // supplies the target unit and creation date; Enum.TryParse also accepts a
                    // numeric first part, and a name with more underscores falls to the else
                    // branch.
                    string[] nameParts = fileName.Split("_");

                    // The display name comes from the PlayerPrefs entry keyed by the file name, as
                    // the mobile path writes it, falling back to the root's scheme-name attribute
                    // when no such entry exists.
                    string id = PlayerPrefs.GetString(fileName, xmlDocument.Root.Attribute(xmlNames.SchemeName)?.Value);

                    if (nameParts.Length == 2 
                        && Enum.TryParse(nameParts[0], out PlayerUnitType playerUnitType)
                        && long.TryParse(nameParts[1], out long ticks))
                    {
                        var dateTime = new DateTime(ticks);
                        
                        dataDict["creationDate"] = dateTime.ToString(CultureInfo.InvariantCulture);
                        dataDict["target"] = playerUnitType.ToString();
                        dataDict["name"] = id;
                    }
                    else
                    {
                        // Files not following that pattern get the current UTC time and the None
                        // target.
                        dataDict["creationDate"] = DateTime.UtcNow.ToString(CultureInfo.InvariantCulture);
                        dataDict["target"] = PlayerUnitType.None.ToString();
                        dataDict["name"] = id;
                    }
                        
                    graphMetadataInjector.SaveMetaData(xmlDocument, dataDict);
                }
                else
                {
                    // Already tagged files are retranslated only when their stored version is
                    // below the translator's minimum and this build meets it; the metadata must
                    // contain platformVersion, or the lookup throws.
                    dataDict = graphMetadataInjector.GetMetaData(xmlDocument);

                    if (Version.Parse(dataDict["platformVersion"]) < graphContentTranslator.MinimalPlatformVersion 
                        && platformVersion >= graphContentTranslator.MinimalPlatformVersion)
                    {
                        graphContentTranslator.Process(xmlDocument);
                        dataDict["platformVersion"] = Application.version;
                        
                        graphMetadataInjector.SaveMetaData(xmlDocument, dataDict);
                    }
                }

                // This method writes only to the new folder, so the old file's write time stays as
                // recorded and the next run skips it.
                migrationDataByFileName[fileName] = (fileInfo.LastWriteTime, platformVersion);

                // The copy takes the metadata name, not the old file name, so old files sharing
                // one display name start from the same base path.
                string fileNameWithPath = Path.Combine(newFilesDirectory, dataDict["name"] + ".graphml");
                fileNameWithPath = FileNameUtils.GetUniqueFilePath(fileNameWithPath);
                
                xmlDocument.Save(fileNameWithPath);
            }

            // The record is written only after the loop, so a throw partway leaves it unchanged
            // and this run's files are processed again next launch.
            WriteMigrationFile(oldProjectVersionPath, migrationDataByFileName);
            
            LogService.Log<ApiaryDefenceSavesMigrator>("Migration has been completed successfully", LogLevel.Debug);
            
            FinalizeMigration();
        }

        /// <summary>
        /// Reads lines of the form name;ticks;version, e.g. Foo;638000000000000000;1.2.0; malformed
        /// lines and entries whose .graphml no longer exists are dropped, so such files count as
        /// new if they reappear. A missing record is created empty.
        /// </summary>
        private static Dictionary<string, (DateTime LastWriteTime, Version Version)> ReadMigrationFile(string oldProjectVersionPath, string filesDirectory)
        {
            string filePath = Path.Combine(oldProjectVersionPath, MigrationInfoFile);
            
            if (!File.Exists(filePath))
            {
                File.Create(filePath).Dispose();
            }

            string[] lines = File.ReadAllLines(filePath);
            var migrationDataByFileName = new Dictionary<string, (DateTime LastWriteTime, Version Version)>();

            foreach (string line in lines)
            {
                string[] migrationData = line.Split(";");

                if (migrationData.Length == 3
                    && long.TryParse(migrationData[1], out long fileLastWriteTimeTicks)
                    && Version.TryParse(migrationData[2], out Version platformVersion))
                {
                    string filePathForMigrationFile = Path.Combine(filesDirectory, migrationData[0] + ".graphml");
                    
                    if (!File.Exists(filePathForMigrationFile))
                    {
                        continue;
                    }
                    
                    string fileName = Path.GetFileNameWithoutExtension(filePathForMigrationFile);
                    DateTime fileLastWriteTime = new DateTime(fileLastWriteTimeTicks);
                    
                    migrationDataByFileName[fileName] = (fileLastWriteTime, platformVersion);
                }
            }

            return migrationDataByFileName;
        }

        /// <summary>
        /// Rewrites the whole record from the dictionary, one line per file in the format
        /// ReadMigrationFile parses; ticks keep full DateTime precision so the reread time matches
        /// exactly.
        /// </summary>
        private static void WriteMigrationFile(string oldProjectVersionPath, Dictionary<string, (DateTime LastWriteTime, Version Version)> migrationDataByFileName)
        {
            string filePath = Path.Combine(oldProjectVersionPath, MigrationInfoFile);
            
            if (!File.Exists(filePath))
            {
                File.Create(filePath).Dispose();
            }

            var sb = new StringBuilder();

            foreach (var (fileName, migrationData) in migrationDataByFileName)
            {
                sb.AppendLine($"{fileName};{migrationData.LastWriteTime.Ticks.ToString()};{migrationData.Version}");
            }
            
            File.WriteAllText(filePath, sb.ToString());
        }

        /// <summary>
        /// Sets the completion flag and saves prefs at once, so the flag and everything written to
        /// PlayerPrefs before it persist even if the app stops without quitting normally.
        /// </summary>
        private static void FinalizeMigration()
        {
            PlayerPrefs.SetInt(MigrationCompletedFlag, 1);
            PlayerPrefs.Save();
        }
    }
}
