/*
 * MonoBehaviour that survives scene loads and starts the game flow. Zenject first injects the game
 * state machine. Start then launches a coroutine that waits one frame, builds a BootstrapConfig
 * from the stored bootstrap type and the active scene, and enters BootstrapState with it.
 */
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.Services;
using BRAMENEX.GameStateMachineService;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace LORNEREX.Runtime.Infrastructure
{
    public class GameBootstrapper : MonoBehaviour
    {
        private IGameStateMachine _gameStateMachine;

        private BootstrapType _bootstrapType;

        [Inject]
        private void Inject(IGameStateMachine gameStateMachine)
        {
            _gameStateMachine = gameStateMachine;
        }

        private void Start()
        {
            DontDestroyOnLoad(this);

            // DontDestroyOnLoad must come before the state machine is entered, so the object stays
            // alive if the bootstrap state loads another scene.
            StartCoroutine(StartGameStateMachine());
        }

        private System.Collections.IEnumerator StartGameStateMachine()
        {
            // Entering is deferred to the next frame. A SetBootstrapType call made before then is
            // still included in the config; without such a call the enum's default value is used.
            yield return null;

            var config = CreateBootstrapConfig(_bootstrapType);
            
            _gameStateMachine.Enter<BootstrapState, BootstrapConfig>(config);
        }

        public void SetBootstrapType(BootstrapType bootstrapType)
        {
            _bootstrapType = bootstrapType;
            BootstrapMode.SetType(bootstrapType);
        }

        private static BootstrapConfig CreateBootstrapConfig(BootstrapType type)
        {
            string startScene;
            startScene = SceneManager.GetActiveScene().name;

            // Any variant of the main menu scene is normalised to the main menu, so
            // "MainMenu_Test" becomes AssetName.Scene.MainMenu. A scene such as "Level1" is kept
            // as the start scene.
            if (startScene.StartsWith("MainMenu") && startScene != AssetName.Scene.MainMenu)
            {
                startScene = AssetName.Scene.MainMenu;
            }
            
            return new BootstrapConfig()
            {
                Type = type,
                StartScene = startScene
            };
        }
    }
}
