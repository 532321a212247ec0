/*
 * Runs the debug overlay and the windows and panels services in test scenes built from their
 * installers. The debug tests step frames, then read GUILayout.DrawnButtons to see what the
 * overlay drew, queuing clicks or key taps between frames. The windows tests bind two window
 * prefabs and one panel prefab through ListsInstaller, installed after the log service and before
 * WindowsServiceInstaller. They then open and close these through the resolved services and check
 * the stack with IsCurrent, IsVisible and the windows' own fields.
 */
using BRAMENEX.DebugSystem;
using BRAMENEX.LogService;
using BRAMENEX.WindowsService;
using UnityEngine;
using Zenject;
using Xunit;

namespace Game.Tests.Services
{
    public class DebugSystemTests : GameTest
    {
        [Fact]
        public void Overlay_lists_the_bound_panels_and_draws_the_chosen_one()
        {
            RunScene(Installer<DebugSystemInstaller>());
            // One frame lets the overlay draw once, so DrawnButtons holds that frame's buttons.
            Frames(1);
            Assert.Contains("Panels", GUILayout.DrawnButtons);
            Assert.DoesNotContain("Is active?", GUILayout.DrawnButtons);

            // The queued click only acts during a frame, so one more frame runs before the panel's
            // contents are checked.
            GUILayout.QueueClick("Panels");
            Frames(1);

            Assert.Contains("Is active?", GUILayout.DrawnButtons);
        }

        [Fact]
        public void Equals_key_hides_the_overlay()
        {
            var container = RunScene(Installer<DebugSystemInstaller>());
            Input.TapKey(KeyCode.Equals);
            // Two frames give the tap time to be read and the overlay time to stop. The test then
            // expects the controller inactive and nothing drawn at all.
            Frames(2);

            Assert.False(container.Resolve<IDebugPanelsController>().IsActive);
            Assert.Empty(GUILayout.DrawnButtons);
        }
    }

    public class WindowsServiceTests : GameTest
    {
        /// <summary>
        /// Counts opens and tracks visibility, so a test can see how often the service opened a
        /// window and whether it hid it.
        /// </summary>
        public class FirstWindow : WindowBase
        {
            public int Opened;
            public bool Visible;
            public override void Open() { Opened++; Visible = true; }
            public override void Hide() => Visible = false;
        }

        /// <summary>
        /// A separate type with the same behaviour, so the service can stack two different windows,
        /// keyed by type.
        /// </summary>
        public class SecondWindow : FirstWindow
        {
        }

        /// <summary>
        /// A panel that takes a string through IOpener&lt;string&gt; and records the message it was
        /// given.
        /// </summary>
        public class MessagePanel : PanelBase, IOpener<string>
        {
            public string Message;
            public bool Visible;
            public void Open(string message) { Message = message; Visible = true; }
            public override void Hide() => Visible = false;
        }

        /// <summary>Binds the window and panel lists as a scene's installer does.</summary>
        public class ListsInstaller : MonoInstaller
        {
            public override void InstallBindings()
            {
                var windows = ScriptableObject.CreateInstance<WindowsList>();
                windows.Windows = new WindowBase[] { Prefab<FirstWindow>(), Prefab<SecondWindow>() };
                var panels = ScriptableObject.CreateInstance<PanelsList>();
                panels.Panels = new PanelBase[] { Prefab<MessagePanel>() };
                Container.Bind<WindowsList>().FromInstance(windows);
                Container.Bind<PanelsList>().FromInstance(panels);
            }

            /// <summary>
            /// Makes a game object named after T that holds one T; the lists hand this object to
            /// the services as the prefab. The panel test later checks that the shown instance
            /// keeps this name.
            /// </summary>
            private static T Prefab<T>() where T : Component => GameObject.CreateAsset(typeof(T).Name).AddComponent<T>();
        }

        private IWindowsService _windows;
        private IPanelsService _panels;

        public WindowsServiceTests()
        {
            // The log service comes first and the lists come before the windows service that reads
            // them.
            var container = RunScene(Installer<LogServiceInstaller>(), Installer<ListsInstaller>(),
                Installer<WindowsServiceInstaller>());
            _windows = container.Resolve<IWindowsService>();
            _panels = container.Resolve<IPanelsService>();
        }

        [Fact]
        public void Windows_open_stack_by_type_and_close_from_the_top()
        {
            _windows.Open<FirstWindow>();
            _windows.Open<SecondWindow>();

            Assert.True(_windows.IsCurrent<SecondWindow>());
            // The first window stays visible under the second; only the top one is current.
            Assert.True(_windows.IsVisible<FirstWindow>());

            _windows.Close();

            Assert.True(_windows.IsCurrent<FirstWindow>());
            Assert.False(_windows.Get<SecondWindow>().Visible);
            Assert.True(_windows.Get<FirstWindow>().Visible);
        }

        [Fact]
        public void A_window_opened_twice_needs_two_closes()
        {
            _windows.Open<FirstWindow>();
            // Opening the same type twice pushes two entries. Opened reaches 2, and one Close
            // still leaves the window visible.
            _windows.Open<FirstWindow>();
            _windows.Close();

            Assert.True(_windows.IsVisible<FirstWindow>());
            Assert.Equal(2, _windows.Get<FirstWindow>().Opened);
            _windows.Close();
            Assert.False(_windows.IsVisible<FirstWindow>());
        }

        [Fact]
        public void Closing_with_nothing_open_only_logs()
        {
            // With both stacks empty, Close is expected not to throw; getting past both calls is
            // most of the test.
            _windows.Close();
            _panels.Close();

            Assert.False(_windows.IsVisible<FirstWindow>());
        }

        [Fact]
        public void Panels_open_with_data_under_the_panels_parent()
        {
            _panels.Show<MessagePanel, string>("hello");

            var panel = _panels.Get<MessagePanel>();
            Assert.True(_panels.IsCurrent(typeof(MessagePanel)));
            Assert.Equal("hello", panel.Message);
            // A shown panel is expected under a parent named Panels and to keep the prefab's exact
            // name.
            Assert.Equal("Panels", panel.transform.parent.name);
            Assert.Equal("MessagePanel", panel.name);
        }
    }
}
