/*
 * One serialized pair linking a player unit type to its behaviour graph in GraphML form.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine
{
    [System.Serializable]
    public sealed class PlayerUnitBehaviourModel
    {
        [field: SerializeField] public PlayerUnitType Type { get; private set; }
        [field: SerializeField] public TextAsset BehaviourGraphml { get; private set; }
    }
}
