/*
 * Asset holding the base stats shared by player and enemy units: hit points, defence and move
 * speed, plus the character prefab and battle side. Values are set in the inspector and are
 * read-only to code, and the numbers shown are defaults for new assets.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Configs
{    
    [CreateAssetMenu(fileName = "BATTLESIDE_Pawn_TYPE_NAME", menuName = "Dev/Characters/Pawn/Pawn")]
    public class CharacterConfig : ScriptableObject
    {
        [field: Header("Hit points")]
        [field: SerializeField] public float MaxHP { get; private set; } = 10;
        [field: SerializeField] public float Defence { get; private set; } = 5;
        
        [field: Header("Movement")]
        [field: SerializeField] public float Speed { get; private set; } = 1;

        [SerializeField] private CharacterBase _character;
        [SerializeField] private BattleSide _battleSide;
        
        public BattleSide BattleSide => _battleSide;
        public CharacterBase Character => _character;
    }
}
