namespace LORNEREX.Runtime.Gameplay.Logic
{
    /// <summary>
    /// Checks whether any of the bits in flag are set in value. If flag combines several bits, this
    /// returns true when just one of them is present.
    /// </summary>
    public static class PassiveAbilityTypeExtensions
    {
        /// <summary>
        /// Быстрая проверка наличия конкретного флага без GC и Enum.HasFlag (медленный).
        /// Возвращает true, если флаг установлен.
        /// </summary>
        public static bool HasFlagFast(this ActivationType value, ActivationType flag) => (value & flag) != 0;
    }
}
