using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Text;
using BRAMENEX.DateTimeService;
using BRAMENEX.DeviceInfoService;
using BRAMENEX.LogService;
using CR.DataService;
using Cysharp.Threading.Tasks;
using Host;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Tools;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Traditions;
using LORNEREX.Runtime.Data;
using LORNEREX.Runtime.Data.Experience;
using LORNEREX.Runtime.GameResults;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using LORNEREX.Runtime.Infrastructure.DataService;
using LORNEREX.Runtime.Infrastructure.Installers;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Meta;
using LORNEREX.Runtime.Statistics;
using LORNEREX.Runtime.TranslatorService;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Zenject;
using Xunit;

namespace Game.Tests.Infrastructure
{
    /// <summary>
    /// The project-wide services in a scene of the project installers they need (GameHost's list), the installers'
    /// fields set from Resources/Settings, against the backend stand-in; what BootstrapInstaller binds for them is
    /// bound as it binds it, without its boot flow (bootstrapper and states).
    /// </summary>
    public abstract class ProjectServicesTest : GameTest
    {
        protected const string ClosedPort = "http://127.0.0.1:9";
        private const string SettingsServer = "http://127.0.0.1:5080";
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// The backend stand-in (stubs/BackendServer, as Host.BackendStandIn starts it) on a port of this test run's own,
        /// so that other processes' stand-ins on the settings' port come and go without harm.
        /// </summary>
        protected static readonly string StandIn = StartStandIn();

        private static string StartStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var entryPoint = Assembly.Load("BackendServer").EntryPoint;
            new Thread(() => entryPoint.Invoke(null, new object[] { new[] { "--port", port.ToString() } })) { IsBackground = true }.Start();
            for (int attempt = 0; attempt < 100; attempt++)
            {
                try
                {
                    using var client = new TcpClient("127.0.0.1", port);
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            return "http://127.0.0.1:" + port;
        }

        /// <summary>BootstrapInstaller's bindings of the project services (BindBaseServices, BindMeta).</summary>
        public class BootstrapServices : MonoInstaller
        {
            public override void InstallBindings()
            {
                Container.Bind<EncryptionSettings>().FromInstance(Resources.Load<EncryptionSettings>("Settings/EncryptionSettings"))
                    .AsSingle();
                Container.Bind<IStaticDataService>().To<StaticDataService>().AsSingle();
                Container.Bind<IDataMigrator>().To<SavesDataMigrator>().AsSingle();
                Container.Bind(typeof(SavesService), typeof(IInitializable)).To<SavesService>().AsSingle();
                Container.Bind(typeof(ITranslator), typeof(IInitializable)).To<Translator>().AsSingle();
                Container.BindInterfacesTo<ContextProvider>().AsSingle()
                    .WithArguments(Resources.Load<ContextsConfig>("Settings/ContextsConfig"));
                Container.BindInterfacesTo<TraditionsProvider>().AsSingle();
                Container.BindInterfacesTo<ToolsProvider>().AsSingle();
                Container.BindInterfacesTo<BearService>().AsSingle();
                Container.Bind<ExperienceCalculator>().AsSingle()
                    .WithArguments(Resources.Load<BearExperienceSettings>("Settings/BearExperienceSettings"));
                Container.BindInterfacesTo<Statistics>().AsSingle();
                Container.BindInterfacesTo<AppVersionProvider>().AsSingle();
            }
        }

        /// <summary>The services' container; server: where BackendServerSettings point (a closed port for offline).</summary>
        protected static DiContainer Services(string server = null)
        {
            var backend = GameHost.Installer(typeof(BackendServiceInstaller));
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(Resources.RootDirectory, "Settings", "BackendServerSettings.json"))
                .Replace(SettingsServer, server ?? StandIn));
            settings["$type"] = nameof(BackendServerSettings);
            Data.Populate(backend, new JObject { ["_settings"] = settings });
            return RunScene(new[]
            {
                typeof(LogServiceInstaller), typeof(DateTimeServiceInstaller), typeof(DataServiceInstaller),
                typeof(DeviceInfoServiceInstaller), typeof(ApplicationSettingsInstaller), typeof(AnalyticInstaller)
            }.Select(GameHost.Installer).Append(backend).Append(Installer<BootstrapServices>()).ToArray());
        }

        /// <summary>Runs frames until the task ends (at most 30 s of wall time); its result.</summary>
        protected static T Run<T>(UniTask<T> task)
        {
            Until(() => task.Status != UniTaskStatus.Pending);
            return task.GetAwaiter().GetResult();
        }

        protected static void Run(UniTask task)
        {
            Until(() => task.Status != UniTaskStatus.Pending);
            task.GetAwaiter().GetResult();
        }

        protected static void Until(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            OnPlayerLoop(() =>
            {
                while (!done() && clock.Elapsed < TimeSpan.FromSeconds(30))
                {
                    EngineLoop.RunFrame();
                }
            });
            Assert.True(done(), "not done in 30 s");
        }

        /// <summary>
        /// Runs game code on the player loop's context, as Unity does: an async void it starts ends with the frames
        /// (its failure logged), not with the test (which would otherwise wait for it).
        /// </summary>
        protected static void OnPlayerLoop(Action action)
        {
            var test = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new PlayerLoopContext());
            try
            {
                action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(test);
            }
        }

        private sealed class PlayerLoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state) => UniTaskLoop.Post(() => callback(state));
        }

        /// <summary>Sends to the stand-in server directly (what other clients of the backend put there).</summary>
        protected static string StandInRequest(HttpMethod method, string route, string token = null, string json = null)
        {
            var request = new HttpRequestMessage(method, StandIn + route);
            if (json != null)
            {
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }
            if (token != null)
            {
                request.Headers.TryAddWithoutValidation("Authorization", token);
            }
            using var response = Http.Send(request);
            Assert.True(response.IsSuccessStatusCode, $"{method} {route}: {(int)response.StatusCode}");
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>The activity files waiting to be sent.</summary>
        protected static string[] StoredActivities()
        {
            string folder = Path.Combine(Application.persistentDataPath, "Activities");
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.data") : new string[0];
        }
    }
}
