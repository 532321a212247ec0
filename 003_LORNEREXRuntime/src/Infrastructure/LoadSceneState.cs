/*
 * Loads a scene by name, or skips the load when it is already the active scene, while the loading
 * screen is shown. It then routes to MainMenuState for the main menu scene and to LoadLevelState
 * with the stored level number for any other scene. Arguments are kept in fields because the
 * loader's callback takes none.
 */
using System;
using LORNEREX.Runtime.UI.Screens;
using BRAMENEX.GameStateMachineService;
using BRAMENEX.SceneLoaderService;
using UnityEngine.SceneManagement;
using LORNEREX.Runtime.Infrastructure.AssetManagement;

namespace LORNEREX.Runtime.Infrastructure
{
    public sealed class LoadSceneState : PayloadGameStateBase<string,int>
    {
        private readonly ISceneLoader _sceneLoader;
        private readonly ILoadingScreen _loadingScreen;
        private string _loadableSceneName;
        private int _loadableLevelNumber;

        public LoadSceneState(IGameStateMachine stateMachine, ISceneLoader sceneLoader, ILoadingScreen loadingScreen) : base(stateMachine)
        {
            _sceneLoader = sceneLoader;
            _loadingScreen = loadingScreen;
        }

        public override void Enter(string sceneName, int levelNumber, Action onExit = null)
        {
            base.Enter(sceneName, levelNumber,onExit);
            _loadingScreen.Show();
            
            _loadableSceneName = sceneName;
            _loadableLevelNumber = levelNumber;

            // Entering this state for the scene that is already active does not reload it; the
            // next state is entered at once.
            if (IsSceneLoaded() == false)
            {
                _sceneLoader.Load(sceneName, OnSceneLoaded);
            }
            else
            {
                OnSceneLoaded();
            }
        }

        private bool IsSceneLoaded()
        {
            // Only the active scene's name is compared, so a scene loaded additively but not
            // active counts as not loaded.
            return SceneManager.GetActiveScene().name == _loadableSceneName;
        }

        private void OnSceneLoaded()
        {
            EnterNextState();
        }

        private void EnterNextState()
        {
            // Any scene other than MainMenu is treated as a level, and the level number from Enter
            // is passed on.
            if(_loadableSceneName == AssetName.Scene.MainMenu) StateMachine.Enter<MainMenuState>();
            else
            {
                StateMachine.Enter<LoadLevelState,int>(_loadableLevelNumber);
            }
        }
    }
}
