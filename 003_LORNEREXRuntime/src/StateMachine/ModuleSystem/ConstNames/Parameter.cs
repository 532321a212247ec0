/*
 * Lowercase parameter keys, a min/max pair and the red, green and blue names, all as string
 * constants.
 */
namespace LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames
{
    public static class Parameter
    {
        public const string Max = "max";
        public const string Min = "min";
        
        public const string Red = "red";
        public const string Green = "green";
        public const string Blue = "blue";
    }
}
