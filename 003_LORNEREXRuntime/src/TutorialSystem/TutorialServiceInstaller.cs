/*
 * Zenject installer that binds the step database asset and the settings assigned in the inspector
 * as singletons. It also builds the database wrapper from the asset and registers one
 * TutorialController behind three interfaces. The debug panel is bound only when the debug system
 * reports it is available.
 */
using BRAMENEX.DebugSystem;
using Zenject;
using UnityEngine;

namespace LORNEREX.Runtime.TutorialSystem
{
    public sealed class TutorialServiceInstaller : MonoInstaller
    {
        [SerializeField] private TutorialStepsDatabaseAsset _tutorialStepsDatabase;
        [SerializeField] private TutorialSettings _tutorialSettings;

        public override void InstallBindings()
        {
            BindData();
            BindService();
            BindDebug();

        }

        private void BindData()
        {
            Container.Bind<TutorialStepsDatabaseAsset>().FromInstance(_tutorialStepsDatabase).AsSingle();
            Container.Bind<TutorialSettings>().FromInstance(_tutorialSettings).AsSingle();
        }
        
        private void BindService()
        {
            Container
                .Bind(typeof(ITutorialStepsDatabase))
                .To<TutorialStepsDatabase>()
                .AsSingle();
            
            // A single instance serves all three interfaces. The IInitializable binding makes
            // Zenject call Initialize, which loads the saved progress.
            Container
                .Bind(
                    typeof(IInitializable),
                    typeof(ITutorialController),
                    typeof(IDebugTutorialController))
                .To<TutorialController>()
                .AsSingle();
        }

        private void BindDebug()
        {
            if (!DebugSystemInstaller.IsAvailable())
            {
                return;
            }
            
            Container
                .Bind<IDebugPanel>()
                .To<TutorialDebugPanel>()
                .AsSingle();
        }
    }
}
