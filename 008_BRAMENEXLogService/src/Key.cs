/*
 * Immutable node in the key tree held by CacheKeys, addressed by its slot in that list.
 */
namespace BRAMENEX.LogService
{
    public struct Key
    {
        /// <summary>
        /// True only when both indices are 0, which the root (parent -1) is not.
        /// </summary>
        public bool IsWild => IndexPlacement == 0 && IndexParent == 0;
        public bool IsRoot => IndexPlacement == 0 && IndexParent == -1;

        // Readonly.
        internal readonly int IndexToken;
        /// <summary>
        /// IndexPlacement is the key's own slot. IndexSibling links around the ring of its parent's
        /// children.
        /// </summary>
        internal readonly int IndexPlacement;
        internal readonly int IndexParent;
        internal readonly int IndexSibling;
        internal readonly int Level;

        internal Key(int indexToken, int indexPlacement, int indexParent, int indexSibling, int level)
        {
            IndexToken = indexToken;
            IndexPlacement = indexPlacement;
            IndexParent = indexParent;
            IndexSibling = indexSibling;
            Level = level;
        }
        
        /// <summary>
        /// Returns a fresh value on each call. Token -1 renders as "root", and level 1 puts the
        /// root's children at level 2.
        /// </summary>
        public static Key Root => new Key(-1, 0, -1, 0, 1);
    }
}
