/*
 * Graph constants. Because MaxRecursionDepth is const, its value is compiled into every assembly
 * that reads it, so changing it means rebuilding them.
 */
namespace LORNEREX.Runtime.BehaviourEditor
{
    public static class GraphConsts
    {
        public const int MaxRecursionDepth = 5;
    }
}
