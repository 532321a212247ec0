/*
 * Adds weapon stats, base damage, reward and enemy type to the character asset. GetData flattens
 * all of it into a plain EnemyConfigData, so runtime code can hold and change its own copy of the
 * numbers without writing into the shared asset.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Configs
{
    [CreateAssetMenu(fileName = "Enemy_Pawn_TYPE_NAME", menuName = "Dev/Characters/Pawn/EnemyPawn")]
    public class EnemyConfig : CharacterConfig
    {
        [field: Header("Weapon")]
        [field: SerializeField] public float Damage { get; private set; } = 1;
        [field: SerializeField] public float FireRate { get; private set; } = 1;
        [field: SerializeField] public float AttackTime { get; private set; } = 1;

        [field: SerializeField]
        public EnemyType Type { get; private set; }

        [field: SerializeField]
        public float DamageToBase { get; private set; }
        
        [field: SerializeField]
        public uint Reward { get; private set; }

        /// <summary>
        /// Builds a new object on every call. The number fields are copied by value, while
        /// Character still refers to the same CharacterBase as the asset.
        /// </summary>
        public EnemyConfigData GetData()
        {
            return new EnemyConfigData()
            {
                Character = Character,
                Type = Type,
                
                MaxHP = MaxHP,
                Defence = Defence,
                DamageToBase = DamageToBase,
                Reward = Reward,
                
                Speed = Speed,
                
                Damage = Damage,
                FireRate = FireRate,
                AttackTime = AttackTime
            };
        }

    }

    public class EnemyConfigData
    {
        public CharacterBase Character;
        public EnemyType Type;
        
        public float MaxHP;
        public float DamageToBase;
        public float Defence;
        public uint Reward;
        
        public float Speed;
        
        public float Damage;
        public float FireRate;
        public float AttackTime;

    }
}
