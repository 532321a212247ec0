/*
 * Keeps the listed particle systems in step with the game speed. It registers with the speed
 * service on injection, unregisters on destroy, and applies each new speed to every system's
 * simulation speed.
 */
using LORNEREX.Runtime.Gameplay.Services.BattleSpeed;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Effects
{
    public class EffectSpeedChanger : MonoBehaviour, ISpeedChangable
    {
        [SerializeField] private ParticleSystem[] _particleSystems;

        private IGameSpeedService _gameSpeedService;

        [Inject]
        public void Construct(IGameSpeedService gameSpeedService)
        {
            _gameSpeedService = gameSpeedService;
            gameSpeedService.Register(this);
        }

        private void OnDestroy()
        {
            _gameSpeedService?.UnRegister(this);
        }

        public void SetSpeed(float speed)
        {
            for (var i = 0; i < _particleSystems.Length; i++)
            {
                // MainModule is a struct wrapper, but setting its property through this local copy
                // still changes the particle system.
                var main = _particleSystems[i].main;
                main.simulationSpeed = speed;
            }
        }
    }
}
