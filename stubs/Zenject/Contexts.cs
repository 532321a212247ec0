// Stand-in for Zenject: Context, ProjectContext, SceneContext and their lifecycle (NonLazy, Initialize, Tick, FixedTick, LateTick, Dispose). Not the real library.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    /// <summary>A composition root: owns a container, installs into it and drives its lifecycle objects.</summary>
    public abstract class Context : MonoBehaviour
    {
        private DiContainer _container;
        private ContextKernel _kernel;

        public DiContainer Container => _container;

        /// <summary>True once the context has been installed and started.</summary>
        public bool IsRunning => _kernel != null && !_kernel.Stopped;

        protected void Build(DiContainer container, IEnumerable<InstallerBase> installers)
        {
            _container = container;
            container.Bind(typeof(Context), GetType()).FromInstance(this);
            foreach (var installer in installers ?? Enumerable.Empty<InstallerBase>())
            {
                if (installer == null) continue;
                container.Inject(installer);            // sets Container and any [Inject] member of the installer
                installer.InstallBindings();
            }
            InjectOwnObjects(container);
            _kernel = new ContextKernel(container);
            _kernel.Start();
        }

        /// <summary>Injects the MonoBehaviours this context covers (not yet injected ones).</summary>
        protected abstract void InjectOwnObjects(DiContainer container);

        /// <summary>Disposes the IDisposables and stops ticking. Safe to call twice.</summary>
        protected void Teardown() => _kernel?.Stop();

        protected static void InjectUninjected(DiContainer container, IEnumerable<GameObject> roots)
        {
            foreach (var root in roots)
                foreach (var mb in root.GetComponentsInChildren<MonoBehaviour>(true))
                    if (!(mb is Context)) container.InjectOnce(mb);
        }
    }

    /// <summary>
    /// The project-wide context (DontDestroyOnLoad); scene containers are its children.
    /// Stand-in: created explicitly with Create(installers) instead of from a Resources prefab.
    /// </summary>
    public class ProjectContext : Context
    {
        private static ProjectContext s_instance;

        public static ProjectContext Instance => s_instance != null ? s_instance : null;

        public static bool HasInstance => Instance != null;

        /// <summary>
        /// Stand-in: builds the project context on a new DontDestroyOnLoad GameObject, installs the
        /// installers (root installer GameObjects are moved under it, as installers live on the context),
        /// creates NonLazy and lifecycle objects, calls Initialize and starts ticking. An existing one is Reset first.
        /// </summary>
        public static ProjectContext Create(IEnumerable<InstallerBase> installers)
        {
            if ((object)s_instance != null) Reset();
            var go = new GameObject("ProjectContext");
            DontDestroyOnLoad(go);
            var context = go.AddComponent<ProjectContext>();
            s_instance = context;
            var list = (installers ?? Enumerable.Empty<InstallerBase>()).ToList();
            foreach (var installer in list)
                if (installer is Component c && c != null && c.transform.parent == null && !c.gameObject.IsAsset)
                    c.transform.SetParent(go.transform, false);
            try
            {
                context.Build(new DiContainer { DefaultParent = go.transform }, list);
            }
            catch
            {
                Reset();
                throw;
            }
            return context;
        }

        /// <summary>Stand-in for tests: disposes the project context and destroys its GameObject.</summary>
        public static void Reset()
        {
            var context = s_instance;
            s_instance = null;
            if ((object)context == null) return;
            context.Teardown();
            if (context != null) DestroyImmediate(context.gameObject);
        }

        protected override void InjectOwnObjects(DiContainer container) => InjectUninjected(container, new[] { gameObject });

        private void OnDestroy()
        {
            Teardown();
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
    }

    /// <summary>
    /// A scene's context: its container is a child of the project context's (or a root one).
    /// Stand-in: the scene builder fills Installers and calls Run(); Start runs it if nobody did.
    /// Teardown (Dispose, unhooking ticks) happens in OnDestroy, i.e. when its scene unloads.
    /// </summary>
    public class SceneContext : Context
    {
        private bool _ran;

        /// <summary>Stand-in: installers run in this order by Run().</summary>
        public List<InstallerBase> Installers { get; set; } = new List<InstallerBase>();

        /// <summary>
        /// Stand-in: builds the container, injects each installer and runs InstallBindings, injects the
        /// scene's MonoBehaviours, creates NonLazy and lifecycle objects, calls Initialize and starts ticking.
        /// </summary>
        public void Run()
        {
            if (_ran) return;
            _ran = true;
            var parent = ProjectContext.Instance?.Container;
            Build(parent != null ? parent.CreateSubContainer() : new DiContainer(), Installers);
        }

        protected override void InjectOwnObjects(DiContainer container) =>
            InjectUninjected(container, gameObject.scene.GetRootGameObjects());

        private void Start()
        {
            if (!_ran) Run();
        }

        private void OnDestroy() => Teardown();
    }

    /// <summary>Creates a context's NonLazy and lifecycle objects, calls Initialize, ticks, disposes.</summary>
    internal sealed class ContextKernel
    {
        private readonly DiContainer _container;
        private readonly List<IInitializable> _initializables = new List<IInitializable>();
        private readonly List<ITickable> _tickables = new List<ITickable>();
        private readonly List<IFixedTickable> _fixedTickables = new List<IFixedTickable>();
        private readonly List<ILateTickable> _lateTickables = new List<ILateTickable>();
        private readonly List<IDisposable> _disposables = new List<IDisposable>();
        private bool _hooked;

        public ContextKernel(DiContainer container) { _container = container; }

        public bool Stopped { get; private set; }

        public void Start()
        {
            // FromInstance objects are injected first, then NonLazy and lifecycle bindings are created in binding order.
            foreach (var info in _container.LocalBindings.ToList())
                if (info.Source == BindSource.Instance) _container.InjectOnce(info.Instance);
            foreach (var p in _container.LocalProviders())
            {
                bool lifecycle = p.Contract == typeof(IInitializable) || p.Contract == typeof(ITickable) || p.Contract == typeof(IFixedTickable)
                                 || p.Contract == typeof(ILateTickable) || p.Contract == typeof(IDisposable);
                if (!lifecycle && !p.Info.NonLazy) continue;
                var obj = _container.Provide(p, null);
                if (p.Contract == typeof(IInitializable)) AddOnce(_initializables, obj);
                else if (p.Contract == typeof(ITickable)) AddOnce(_tickables, obj);
                else if (p.Contract == typeof(IFixedTickable)) AddOnce(_fixedTickables, obj);
                else if (p.Contract == typeof(ILateTickable)) AddOnce(_lateTickables, obj);
                else if (p.Contract == typeof(IDisposable)) AddOnce(_disposables, obj);
            }

            foreach (var initializable in _initializables)
            {
                try { initializable.Initialize(); }
                catch (Exception e)
                {
                    throw new ZenjectException($"Error while initializing '{initializable.GetType().Name}': {e.Message}", e);
                }
            }

            EngineLoop.Updated += Tick;
            EngineLoop.FixedUpdated += FixedTick;
            EngineLoop.LateUpdated += LateTick;
            _hooked = true;
        }

        public void Stop()
        {
            if (Stopped) return;
            Stopped = true;
            if (_hooked)
            {
                EngineLoop.Updated -= Tick;
                EngineLoop.FixedUpdated -= FixedTick;
                EngineLoop.LateUpdated -= LateTick;
            }
            for (int i = _disposables.Count - 1; i >= 0; i--)
            {
                try { _disposables[i].Dispose(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private static void AddOnce<T>(List<T> list, object obj)
        {
            if (obj is T item && !list.Any(x => ReferenceEquals(x, item))) list.Add(item);
        }

        // An exception in one tickable is logged (as Unity logs exceptions from Update) and the others still run.
        private void Tick()
        {
            foreach (var t in _tickables.ToArray())
            {
                if (Stopped) return;
                try { t.Tick(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private void FixedTick()
        {
            foreach (var t in _fixedTickables.ToArray())
            {
                if (Stopped) return;
                try { t.FixedTick(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private void LateTick()
        {
            foreach (var t in _lateTickables.ToArray())
            {
                if (Stopped) return;
                try { t.LateTick(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
