/*
 * At Initialize, creates one hidden instance of every panel prefab from all injected PanelsList
 * assets, and stores each instance under its concrete type. A stack of types tracks open panels:
 * Show opens the instance and pushes its type, and Close pops the top type and hides that
 * instance. Dispose unsubscribes every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRAMENEX.LogService;
using BRAMENEX.WindowsService;
using Zenject;

namespace BRAMENEX.WindowsService
{
    public sealed class PanelsService : IInitializable, IDisposable, IPanelsService
    {
        /// <summary>
        /// Type on top of the stack, or null when no panel is open, so IsCurrent(null) returns true
        /// then.
        /// </summary>
        private Type Current
        {
            get
            {
                if (!_panelsStack.TryPeek(out var current)) return null;

                return current;
            }
        }

        private readonly DiContainer _container;
        private readonly UiParentProvider _parentProvider;
        /// <summary>
        /// Keyed by the instance's runtime type, so two prefabs with the same component type make
        /// Add throw.
        /// </summary>
        private readonly Dictionary<Type, PanelBase> _registry = new Dictionary<Type, PanelBase>();
        private readonly List<PanelBase> _panelsPrefabs;
        private readonly Stack<Type> _panelsStack = new Stack<Type>();

        public PanelsService(DiContainer container, UiParentProvider parentProvider, IEnumerable<PanelsList> lists)
        {
            _container = container;
            _parentProvider = parentProvider;
            _panelsPrefabs = lists.SelectMany(list => list.Panels).ToList();
        }

        public void Initialize()
        {
            foreach (var panel in _panelsPrefabs)
            {
                var panelInstance = _container.InstantiatePrefabForComponent<PanelBase>(panel);
                panelInstance.Subscribe();
                panelInstance.Hide();
                // Passing false keeps the prefab's local position, rotation and scale under the
                // new parent.
                panelInstance.transform.SetParent(_parentProvider.PanelsParent, false);
                // Strips the suffix Unity adds on instantiation, so the object's name matches the
                // prefab's.
                panelInstance.name = panelInstance.name.Replace("(Clone)", "");

                _registry.Add(panelInstance.GetType(), panelInstance);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unregistered type; a base type of a registered panel
        /// is not found either.
        /// </summary>
        public TPanel Get<TPanel>() where TPanel : PanelBase => _registry[typeof(TPanel)] as TPanel;

        public bool IsCurrent<TPanel>() where TPanel : PanelBase => Current == typeof(TPanel);

        public bool IsCurrent(Type panelType) => Current == panelType;

        /// <summary>
        /// True while the type is anywhere on the stack, not only on top.
        /// </summary>
        public bool IsVisible<TPanel>() where TPanel : PanelBase => _panelsStack.Contains(typeof(TPanel));

        public void Show<TPanel>() where TPanel : PanelBase
        {
            // Open runs before the push, so the panel is not yet current inside Open; showing the
            // same panel twice pushes its type twice.
            Get<TPanel>().Open();
            _panelsStack.Push(typeof(TPanel));
        }

        public void Show<TPanel, TOpenData>(TOpenData openData) where TPanel : PanelBase, IOpener<TOpenData>
        {
            Get<TPanel>().Open(openData);
            _panelsStack.Push(typeof(TPanel));
        }

        public void Close()
        {
            if (!_panelsStack.TryPop(out var current))
            {
                BRAMENEX.LogService.LogService.Log<PanelsService>("Can't close panel. No panels open!", LogLevel.Error);
                return;
            }
            
            _registry[current].Hide();
        }

        public void Dispose()
        {
            foreach (var (type, panelInstance) in _registry) panelInstance.Unsubscribe();
            _panelsStack.Clear();
        }
    }
}
