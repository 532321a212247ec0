/*
 * Immutable armor value, set only by the constructor.
 */
namespace LORNEREX.Runtime.Gameplay.Logic.Characters.CharacterModels
{
    public readonly struct ArmorModel
    {
        public float Value { get; }

        public ArmorModel(float value)
        {
            Value = value;
        }
    }
}
