/*
 * Adds to the character asset what a player unit needs: its icon, weapon numbers, robot data,
 * type, level and prices. NextLevelUnit refers to another PlayerUnitConfig, so upgrade levels form
 * a chain of assets linked by reference.
 */
using LORNEREX.Runtime.Data;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Configs
{
    [CreateAssetMenu(fileName = "Player_Pawn_TYPE_NAME", menuName = "Dev/Characters/Pawn/PlayerPawn")]
    public class PlayerUnitConfig : CharacterConfig
    {
        [field: Header("UI")]
        [field: SerializeField] public Sprite Icon { get; private set; }

        [field: Header("Weapon")]
        [field: SerializeField] public float Damage { get; private set; } = 1;
        [field: SerializeField] public float FireRate { get; private set; } = 1;
        [field: SerializeField] public float RotationSpeed { get; private set; } = 10;
        
        [field: SerializeField]
        public RobotData RobotData { get; private set; }
        
        [field: SerializeField]
        public PlayerUnitType PlayerUnitType { get; private set; }

        [field: SerializeField]
        public PlayerUnitConfig NextLevelUnit { get; private set; }

        [field: SerializeField]
        public uint Level { get; private set; }

        /// <summary>
        /// TutorOverrideUpgradePrice and TutorOverrideSellPrice are NullableValue wrappers kept
        /// beside the plain prices. Which price applies is decided by the code that reads them.
        /// </summary>
        [field: SerializeField]
        public NullableValue<uint> TutorOverrideUpgradePrice { get; private set; }

        [field: SerializeField]
        public NullableValue<uint> TutorOverrideSellPrice { get; private set; }

        [field: SerializeField]
        public uint UpgradePrice { get; private set; }
        
        [field: SerializeField]
        public uint Price { get; private set; }
    }
}
