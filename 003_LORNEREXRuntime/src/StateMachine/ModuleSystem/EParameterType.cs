/*
 * The kinds of parameter a state-machine command expects, from int to color.
 */
namespace LORNEREX.Runtime.StateMachine.ModuleSystem
{
    public enum EParameterType
    {
        None,
        Int,
        MinMax,
        NameValue,
        Any,
        Float,
        Color
    }
}
