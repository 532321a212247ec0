/*
 * Classifies which parameter types count as user-input parameters: Any, Int and Float return true,
 * and every other value returns false.
 */
namespace LORNEREX.Runtime.StateMachine.ModuleSystem
{
    public static class EParameterTypeExtensions
    {
        public static bool IsUserInputParameter(this EParameterType parameterType)
        {
            return parameterType == EParameterType.Any ||
                   parameterType == EParameterType.Int ||
                   parameterType == EParameterType.Float;
        }
    }
}
