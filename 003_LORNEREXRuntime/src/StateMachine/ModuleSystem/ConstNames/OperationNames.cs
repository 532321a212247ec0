/*
 * Gives the textual tokens of the six comparison operators; "<=" and ">=" begin with the
 * one-character tokens "<" and ">".
 */
namespace LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames
{
    public static class OperationNames
    {
        public const string Less = "<";
        public const string Greater = ">";
        public const string Equal = "==";
        public const string NotEqual = "!=";
        public const string LessOrEqual = "<=";
        public const string GreaterOrEqual = ">=";
    }
}
