/*
 * Project asset, created through the Dev/Installers menu, that puts three serialized configuration
 * assets into the container as singletons so scene classes can have them injected.
 */
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.RatingSystem;
using LORNEREX.Runtime.GameResults;
using LORNEREX.Runtime.StateMachine;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Infrastructure.Installers
{
    [CreateAssetMenu(menuName = "Dev/Installers/LevelDatabaseInstaller", fileName = "LevelDatabaseInstaller")]
    public sealed class LevelDatabaseInstaller : ScriptableObjectInstaller
    {
        [SerializeField]
        private DefaultBehavioursDatabaseCollection _defaultBehavioursDatabaseCollection;
        
        [SerializeField]
        private RatingSettings _ratingSettings;
        
        [SerializeField]
        private MetricNameConfig _metricNameConfig;

        public override void InstallBindings()
        {
            // BindInstance binds under the field's declared type, so consumers request
            // DefaultBehavioursDatabaseCollection itself rather than an interface.
            Container
                .BindInstance(_defaultBehavioursDatabaseCollection)
                .AsSingle();
            
            Container
                .BindInstance(_ratingSettings)
                .AsSingle();
            
            Container
                .BindInstance(_metricNameConfig)
                .AsSingle();
        }
    }
}
