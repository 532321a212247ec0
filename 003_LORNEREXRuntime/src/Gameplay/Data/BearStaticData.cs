/*
 * Defines a Unity asset, created from the Dev/StaticData/Bear menu, that holds the design data for
 * one bear. It stores the bear's ID, its model configs, male and female icons, and the IDs of its
 * active and passive abilities. The lists are exposed as read-only views over the serialized
 * lists.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Data.Bears;
using LORNEREX.Runtime.Gameplay.Logic;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Data
{
    [CreateAssetMenu(menuName = "Dev/StaticData/Bear", fileName = "Bear_NAME")]
    public class BearStaticData : ScriptableObject
    {
        [SerializeField]
        private BearID _id;
        public BearID ID => _id;

        [SerializeField]
        private List<BearConfig> _models;
        public IReadOnlyList<BearConfig> Models => _models;

        [field: SerializeField]
        public Sprite MaleIcon { get; private set; }

        [field: SerializeField]
        public Sprite FemaleIcon { get; private set; }

        [SerializeField]
        private List<ActiveAbilityID> _activeAbilities;
        public IReadOnlyList<ActiveAbilityID> ActiveAbilities => _activeAbilities;
        
        [SerializeField]
        private List<PassiveAbilityID> _passiveAbilities;
        public IReadOnlyList<PassiveAbilityID> PassiveAbilities => _passiveAbilities;
    }
}
