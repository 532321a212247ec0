/*
 * Gives a foldout marker: "v" when the value is true, ">" when it is false.
 */
namespace BRAMENEX.DebugSystem
{
    public static class FlagHelper
    {
        public static string GetFlag(bool value)
        {
            return !value ? ">" : "v";
        }
    }
}
