/*
 * A ScriptableObject holding one language's built-in unit behaviour graphs as GraphML text assets,
 * plus the fallback graph used when a unit type has no model.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine
{
    [CreateAssetMenu(menuName = "Dev/StaticData/DefaultBehavioursDatabase", fileName = "DefaultBehavioursDatabase")]
    public sealed class DefaultBehavioursDatabaseAsset : ScriptableObject
    {
        [field : SerializeField] public TextAsset FallbackBehaviourGraphml { get; private set; }
        [SerializeField] private PlayerUnitBehaviourModel[] _models;
        public IEnumerable<PlayerUnitBehaviourModel> Models => _models;
    }
}
