using System;
using System.Collections.Generic;
using System.Linq;
using BRAMENEX.LogService;
using Zenject;

namespace BRAMENEX.WindowsService
{
    /// <summary>
    /// At Initialize, creates one hidden instance of every window prefab from all WindowsList
    /// assets, and stores each instance under its concrete type. A stack of types tracks open
    /// windows: Open opens the instance and pushes its type, and Close pops the top type and hides
    /// that instance. Dispose unsubscribes each instance and clears the stack.
    /// </summary>
    public sealed class WindowsService : IWindowsService, IInitializable, IDisposable
    {
        /// <summary>
        /// Type on top of the stack, or null when no window is open.
        /// </summary>
        private Type Current
        {
            get
            {
                if (!_windowsStack.TryPeek(out var current)) return null;

                return current;
            }
        }

        private readonly DiContainer _container;
        private readonly UiParentProvider _parentProvider;
        /// <summary>
        /// Keyed by the runtime type; a duplicate window type makes Add throw during Initialize.
        /// </summary>
        private readonly Dictionary<Type, WindowBase> _registry = new Dictionary<Type, WindowBase>();
        private readonly List<WindowBase> _windowsPrefabs;
        private readonly Stack<Type> _windowsStack = new Stack<Type>();

        public WindowsService(DiContainer container, UiParentProvider parentProvider, IEnumerable<WindowsList> lists)
        {
            _container = container;
            _parentProvider = parentProvider;
            _windowsPrefabs = lists.SelectMany(list => list.Windows).ToList();
        }

        public void Initialize()
        {
            foreach (var window in _windowsPrefabs)
            {
                var windowInstance = _container.InstantiatePrefabForComponent<WindowBase>(window);
                windowInstance.Subscribe();
                windowInstance.Hide();
                // Without the false argument, SetParent keeps the instance's world position, so
                // its local values may change.
                windowInstance.transform.SetParent(_parentProvider.WindowsParent);
                windowInstance.name = windowInstance.name.Replace("(Clone)", "");

                _registry.Add(windowInstance.GetType(), windowInstance);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException when no window of exactly this type was registered.
        /// </summary>
        public TWindow Get<TWindow>() where TWindow : WindowBase => _registry[typeof(TWindow)] as TWindow;

        public bool IsCurrent<TWindow>() where TWindow : WindowBase => Current == typeof(TWindow);

        /// <summary>
        /// True while the type is anywhere on the stack, including below the current window.
        /// </summary>
        public bool IsVisible<TWindow>() where TWindow : WindowBase => _windowsStack.Contains(typeof(TWindow));

        public void Open<TWindow>() where TWindow : WindowBase
        {
            // Open runs before the push, so IsCurrent for this window is false inside Open;
            // opening the same window twice pushes it twice.
            Get<TWindow>().Open();
            _windowsStack.Push(typeof(TWindow));
        }

        public void Open<TWindow, TOpenData>(TOpenData openData) where TWindow : WindowBase, IOpener<TOpenData>
        {
            Get<TWindow>().Open(openData);
            _windowsStack.Push(typeof(TWindow));
        }

        public void Close()
        {
            if (!_windowsStack.TryPop(out var current))
            {
                BRAMENEX.LogService.LogService.Log<WindowsService>("Can't close window. No windows open!", LogLevel.Error);
                return;
            }
            // Hides the popped type's instance; an empty stack only logs an error.
            _registry[current].Hide();
        }

        public void Dispose()
        {
            foreach (var (type, windowInstance) in _registry) windowInstance.Unsubscribe();
            _windowsStack.Clear();
        }
    }
}
