/*
 * Tests of the tutorial in a running level: the Basics step's panel, what marks steps completed,
 * and whether that holds after a restart. Each test starts a level, waits for the first tutorial
 * panel and closes it, then checks the controller's answers; the debug panel test drives it
 * through queued button clicks.
 */
using System.Linq;
using BRAMENEX.DebugSystem;
using BRAMENEX.WindowsService;
using Game.Tests.Level;
using LORNEREX.Runtime.TutorialSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests.Tutorial
{
    public class TutorialTests : LevelTest
    {
        /// <summary>
        /// Resolved from Scene on each access rather than cached, so it follows whatever scene is
        /// current.
        /// </summary>
        private ITutorialController Tutorial => Scene.Resolve<ITutorialController>();
        private IPanelsService Panels => Scene.Resolve<IPanelsService>();

        [Fact]
        public void The_level_shows_basics_once_and_the_completed_steps_survive_a_restart()
        {
            StartLevel();
            RunUntil(() => Panels.IsCurrent<TutorialPanel>(), 2);
            Assert.True(Panels.IsCurrent<TutorialPanel>());
            CloseTutorials();
            Assert.True(Tutorial.IsCompleted(ETutorialStep.Basics));
            Assert.False(Tutorial.TryShow(ETutorialStep.Basics));

            // ResetWorld resets only the project context and engine loop; the PlayerPrefs and data
            // folder that GameTest's constructor clears are kept, so the second start sees the
            // first run's progress.
            ResetWorld();
            StartLevel();
            Frames(60);
            Assert.True(Tutorial.IsCompleted(ETutorialStep.Basics));
            Assert.False(Panels.IsCurrent<TutorialPanel>());
        }

        [Fact]
        public void Ordered_steps_wait_for_the_previous_one_one_off_steps_only_for_the_running_one()
        {
            StartLevel();
            RunUntil(() => Panels.IsCurrent<TutorialPanel>(), 2);
            CloseTutorials();
            Tutorial.ResetProgress();

            // UnitPurchasing waits for Basics, BaseDamaged can show now, and Basics is refused
            // while BaseDamaged is running.
            Assert.False(Tutorial.TryShow(ETutorialStep.UnitPurchasing));
            Assert.True(Tutorial.TryShow(ETutorialStep.BaseDamaged));
            Assert.False(Tutorial.TryShow(ETutorialStep.Basics));
            Frames(2);
            CloseTutorials();
            Assert.True(Tutorial.IsCompleted(ETutorialStep.BaseDamaged));

            Assert.True(Tutorial.TryShow(ETutorialStep.Basics));
            Frames(2);
            CloseTutorials();
            Assert.True(Tutorial.TryShow(ETutorialStep.UnitPurchasing));
        }

        [Fact]
        public void The_debug_panel_resets_and_completes_the_tutorial()
        {
            StartLevel();
            RunUntil(() => Panels.IsCurrent<TutorialPanel>(), 2);
            CloseTutorials();
            var panel = Scene.ResolveAll<IDebugPanel>().OfType<TutorialDebugPanel>().Single();

            // The queued click is taken by the button with this label during the next Draw.
            GUILayout.QueueClick("Reset tutor progress");
            panel.Draw();
            Assert.False(Tutorial.IsCompleted(ETutorialStep.Basics));

            GUILayout.QueueClick("Complete basics");
            panel.Draw();
            Assert.True(Tutorial.IsCompleted(ETutorialStep.ProgrammingEditorInstruction));
            Assert.False(Tutorial.IsCompleted(ETutorialStep.GiveFeedback));
        }
    }
}
