/*
 * Checks small services, each built by RunScene from only the installers it needs, with ResetWorld
 * between runs standing for a restart. DataServiceTests save values, read them back in a new
 * container, load with a wrong key and run a migrator on load. DeviceInfoTests checks that a
 * device info kept in the saves outlives a restart. LogServiceTests routes logs by level and drops
 * them through filter files it writes itself. SmallServicesTests covers icons, asset
 * instantiation, time, build info, the clipboard and common storage.
 */
using System.Collections.Generic;
using System.IO;
using BRAMENEX.AssetManagementService;
using BRAMENEX.DateTimeService;
using BRAMENEX.DeviceInfoService;
using BRAMENEX.IconsService;
using BRAMENEX.LogService;
using BrabeVo.BuildTracking;
using BuildTools.Scripts;
using CR.DataService;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Zenject;
using Xunit;

namespace Game.Tests.Services
{
    public class DataServiceTests : GameTest
    {
        /// <summary>Binds EncryptionSettings with a key, as the game's BootstrapInstaller does.</summary>
        public class SettingsInstaller : MonoInstaller
        {
            /// <summary>
            /// Saves overwrites this before RunScene runs InstallBindings, so a key set afterwards
            /// would not reach the settings.
            /// </summary>
            public string Key = "first key";

            public override void InstallBindings()
            {
                var settings = ScriptableObject.CreateInstance<EncryptionSettings>();
                // The salt is fixed, so between two runs only the key can differ.
                Data.Populate(settings, $"{{\"_key\":\"{Key}\",\"_salt\":\"salt of the test\"}}");
                Container.Bind<EncryptionSettings>().FromInstance(settings).AsSingle();
            }
        }

        public class CountingMigrator : IDataMigrator
        {
            /// <summary>
            /// Static, so the calls are shared by every instance; the migration test clears it
            /// before it starts.
            /// </summary>
            public static List<string> Calls = new List<string>();

            public string BeforeDecode(string encodedStorage)
            {
                Calls.Add("before decode");
                // Renames the saved value in the text before it is decoded; the migration test
                // expects the load to read new name.
                return encodedStorage.Replace("old name", "new name");
            }

            public void Migrate(Dictionary<string, object> storage)
            {
                Calls.Add("migrate");
                // Adds a marker entry that the migration test reads back as true.
                storage["migrated"] = true;
            }
        }

        /// <summary>
        /// The default key matches SettingsInstaller's own default, so two plain calls write and
        /// read with the same key.
        /// </summary>
        private static IDataService Saves(string key = "first key", bool migrate = false)
        {
            var settings = Installer<SettingsInstaller>();
            settings.Key = key;
            var container = RunScene(settings, Installer<DataServiceInstaller>());
            if (migrate)
            {
                // The migrator is bound after the scene has run but before IDataService is
                // resolved below.
                container.Bind<IDataMigrator>().To<CountingMigrator>().AsSingle();
            }
            return container.Resolve<IDataService>();
        }

        [Fact]
        public void Saves_survive_a_new_container_and_come_back_typed()
        {
            var saves = Saves();
            saves.Save("Info", new DeviceInfo("device"));
            saves.Set("Count", 3);
            // The parameterless Save comes after both writes, and the test then expects both
            // values back after ResetWorld.
            saves.Save();
            ResetWorld();

            var loaded = Saves();

            Assert.True(loaded.TryGet("Info", out DeviceInfo info));
            Assert.Equal("device", info.Id);
            Assert.True(loaded.TryGet("Count", out int count));
            Assert.Equal(3, count);
            // A missing key gives false and hands back the supplied default.
            Assert.False(loaded.TryGet("Missing", out string missing, "default"));
            Assert.Equal("default", missing);
            // The stored preference text must not contain the saved value in readable form.
            Assert.DoesNotContain("device", PlayerPrefs.GetString(DataService.StoragePrefsKey));
        }

        [Fact]
        public void Saves_written_with_another_key_fail_to_decrypt_and_start_empty()
        {
            Saves().Save("Name", "old name");
            ResetWorld();
            var errors = new List<string>();
            // The error listener is added only after the first run, so it catches only the second
            // load's errors.
            Debug.Logged += (type, message) => { if (type == LogType.Error) errors.Add(message); };

            var saves = Saves("another key");

            // A wrong key must leave the storage empty and log an error rather than throw.
            Assert.False(saves.TryGet("Name", out string _));
            Assert.Contains(errors, message => message.Contains("Saves could not be read"));
        }

        [Fact]
        public void The_migrator_rewrites_the_text_then_the_storage_on_load()
        {
            CountingMigrator.Calls.Clear();
            Saves().Save("Name", "old name");
            ResetWorld();

            var saves = Saves(migrate: true);

            Assert.True(saves.TryGet("Name", out string name));
            Assert.Equal("new name", name);
            Assert.True(saves.TryGet("migrated", out bool migrated) && migrated);
            // The migrator's two steps must run once each, with the text rewrite before the
            // storage migration.
            Assert.Equal(new[] { "before decode", "migrate" }, CountingMigrator.Calls);
        }
    }

    public class DeviceInfoTests : GameTest
    {
        [Fact]
        public void The_device_info_is_created_once_and_kept_in_the_saves()
        {
            var container = RunScene(Installer<DataServiceTests.SettingsInstaller>(), Installer<DataServiceInstaller>(),
                Installer<DeviceInfoServiceInstaller>());
            // The first run creates the device info from the device's identifier. The saves are
            // then overwritten with another id before the restart.
            var first = container.Resolve<IDeviceInfoProvider>().Info;
            container.Resolve<IDataService>().Save("DeviceInfo", new DeviceInfo("kept id"));
            ResetWorld();

            container = RunScene(Installer<DataServiceTests.SettingsInstaller>(), Installer<DataServiceInstaller>(),
                Installer<DeviceInfoServiceInstaller>());

            Assert.Equal(SystemInfo.deviceUniqueIdentifier, first.Id);
            // After the restart, the provider must return the saved id rather than create a new
            // one.
            Assert.Equal("kept id", container.Resolve<IDeviceInfoProvider>().Info.Id);
        }
    }

    public class LogServiceTests : GameTest
    {
        /// <summary>
        /// The log service reads filter files from this folder under streaming assets. Dispose
        /// deletes them so later tests run without filters.
        /// </summary>
        private static readonly string FiltersFolder =
            Path.Combine(Application.streamingAssetsPath, "EditorWindows", "LogService");

        private readonly List<(LogType type, string message)> _log = new List<(LogType, string)>();

        public LogServiceTests()
        {
            // xUnit builds a new instance for each test, so each test gets its own log list.
            Debug.Logged += (type, message) => _log.Add((type, message));
        }

        public override void Dispose()
        {
            File.Delete(Path.Combine(FiltersFolder, "ClassFilter.json"));
            File.Delete(Path.Combine(FiltersFolder, "NamespaceFilter.json"));
            base.Dispose();
        }

        [Fact]
        public void Logs_go_to_the_console_by_level()
        {
            RunScene(Installer<LogServiceInstaller>());

            LogService.Log<IconsProvider>("plain", LogLevel.Debug);
            LogService.Log<IconsProvider>("warned", LogLevel.Warn);
            LogService.Log(typeof(AssetProvider), "failed", LogLevel.Error);

            // Debug maps to a plain log, Warn to a warning and Error to an error. The class name
            // is expected in brackets within the message.
            Assert.Contains(_log, l => l.type == LogType.Log && l.message.Contains("[IconsProvider]") && l.message.Contains("plain"));
            Assert.Contains(_log, l => l.type == LogType.Warning && l.message.Contains("warned"));
            Assert.Contains(_log, l => l.type == LogType.Error && l.message.Contains("[AssetProvider]") && l.message.Contains("failed"));
            Assert.All(LogLevel.LevelMap, level => Assert.NotNull(level.Render()));
        }

        [Fact]
        public void Class_and_namespace_filters_from_the_configuration_files_drop_events()
        {
            Directory.CreateDirectory(FiltersFolder);
            // The filter files are written before RunScene, so the installer reads them. Error
            // level is used so only the filters, not the level, can drop a message.
            File.WriteAllText(Path.Combine(FiltersFolder, "ClassFilter.json"),
                "{\"ChangedItems\":[{\"UniqueFullName\":\"BRAMENEX.IconsService.IconsProvider\"}]}");
            File.WriteAllText(Path.Combine(FiltersFolder, "NamespaceFilter.json"),
                "{\"ChangedItems\":[{\"UniqueFullName\":\"BRAMENEX.DateTimeService.DateTimeProvider\"}]}");
            RunScene(Installer<LogServiceInstaller>());

            LogService.Log<IconsProvider>("from icons", LogLevel.Error);
            LogService.Log<DateTimeProvider>("from date time", LogLevel.Error);
            LogService.Log<AssetProvider>("from assets", LogLevel.Error);

            Assert.DoesNotContain(_log, l => l.message.Contains("from icons"));
            Assert.DoesNotContain(_log, l => l.message.Contains("from date time"));
            // AssetProvider is in neither file, so its message must still reach the console.
            Assert.Contains(_log, l => l.message.Contains("from assets"));
        }
    }

    public class SmallServicesTests : GameTest
    {
        [Fact]
        public void Icons_from_the_installed_lists_are_found_by_key()
        {
            var list = ScriptableObject.CreateInstance<IconsList>();
            Data.Populate(list, "{\"_icons\":[{\"Key\":\"bear\",\"Value\":\"Sprite\"}]}");
            var icons = ScriptableObject.CreateInstance<IconsInstaller>();
            // The installer's _lists field is not public, so reflection sets it to the one list.
            typeof(IconsInstaller).GetField("_lists", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(icons, new[] { list });

            var provider = RunScene(Installer<LogServiceInstaller>(), icons, Installer<IconsServiceInstaller>())
                .Resolve<IIconsProvider>();

            Assert.True(provider.TryGet("bear", out var sprite));
            Assert.NotNull(sprite);
            Assert.False(provider.TryGet("wolf", out _));
            // An unknown key gives false from TryGet and null from Get.
            Assert.Null(provider.Get("wolf"));
        }

        [Fact]
        public void Assets_are_instantiated_through_the_container_under_their_parent()
        {
            var container = RunScene(Installer<LogServiceInstaller>(), Installer<AssetManagerInstaller>());
            var assets = container.Resolve<IAssetProvider>();
            var parent = new GameObject("Parent").transform;
            parent.position = new Vector3(1, 2, 3);
            var prefab = GameObject.CreateAsset("Prefab");

            var instance = assets.Instantiate(prefab, parent, new Vector3(2, 2, 2));

            Assert.Same(parent, instance.transform.parent);
            // The instance sits at its parent's world position, and the third argument becomes its
            // local scale.
            Assert.Equal(new Vector3(1, 2, 3), instance.transform.position);
            Assert.Equal(new Vector3(2, 2, 2), instance.transform.localScale);
            // A resource that does not exist loads as null.
            Assert.Null(assets.LoadResource("Missing", "Prefabs/"));
        }

        [Fact]
        public void Date_time_is_utc_now()
        {
            var now = RunScene(Installer<DateTimeServiceInstaller>()).Resolve<IDateTimeProvider>().Now;

            Assert.Equal(System.DateTimeKind.Utc, now.Kind);
            // The time must be in UTC and no more than 5 seconds behind the clock read afterwards.
            Assert.InRange((System.DateTime.UtcNow - now).TotalSeconds, 0, 5);
        }

        [Fact]
        public void Build_info_events_carry_the_version_and_build_data()
        {
            var provider = new GameObject("Build").AddComponent<BuildInfoProvider>();
            string info = null, version = null;
            provider.OnBuildInfoGot.AddListener(text => info = text);
            provider.OnApplicationVersionGot.AddListener(text => version = text);

            // One frame runs before the two events are expected to have fired.
            Frames(1);

            Assert.Equal($"v{Application.version}.N/A", version);
            // Without build data, each build field is expected to read N/A.
            Assert.StartsWith($"{Application.productName} v{Application.version} (build:N/A:N/A:N/A)", info);
        }

        [Fact]
        public void Clicking_copies_the_text_to_the_clipboard()
        {
            var copy = new GameObject("Copy").AddComponent<CopyToClipboard>();
            var text = copy.GetComponentInChildren<TMP_Text>(true);
            text.text = "user id";

            // A pointer click on the object copies its child text to the clipboard.
            ExecuteEvents.Execute(copy.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

            Assert.Equal("user id", GUIUtility.systemCopyBuffer);
        }

        [Fact]
        public void Common_storage_and_app_checks_answer_as_off_android()
        {
            // Off Android, initializing must leave the storage uninitialized, reads must return an
            // empty string, and the app check must report the app as not installed.
            CommonStorage.CommonStorageController.Initialize(new[] { "org.example.other" });

            Assert.False(CommonStorage.CommonStorageController.IsInitialized);
            Assert.Equal(string.Empty, CommonStorage.CommonStorageController.Get("key"));
            Assert.False(new GetAppInfo().CheckInstalledApp("org.example.other"));
        }
    }
}
