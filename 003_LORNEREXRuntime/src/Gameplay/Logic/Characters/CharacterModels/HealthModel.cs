/*
 * Immutable pair of current and maximum health, both set once in the constructor and stored as
 * given.
 */
namespace LORNEREX.Runtime.Gameplay.Logic.Characters.CharacterModels
{
    public readonly struct HealthModel
    {
        public float Value { get; }
        public float MaxValue { get; }

        public HealthModel(float value, float maxValue)
        {
            Value = value;
            MaxValue = maxValue;
        }
    }
}
