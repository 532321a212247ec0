/*
 * Interns dotted type-name paths as a tree of Key values stored in one list, with slot 0 always
 * holding the root. Create gets a token index from CacheTokens and reuses an existing child that
 * has the same parent and token. Otherwise it appends a new key and links it into its parent's
 * ring of siblings. Every child is appended after its parent, so lookups by parent start scanning
 * at the parent's own slot.
 */
using System;
using System.Collections.Generic;

namespace BRAMENEX.LogService
{
    public class CacheKeys
    {
        public Key this[int index]
        {
            get
            {
                // Any index outside 0..Count-1 throws ArgumentOutOfRangeException.
                if (index < 0 || _keys.Count <= index)
                    throw new ArgumentOutOfRangeException();
                return _keys[index];
            }
        }

        private readonly CacheTokens _tokens;
        private readonly List<Key> _keys = new List<Key>();

        public CacheKeys(CacheTokens tokens)
        {
            _tokens = tokens;
            _keys.Add(Key.Root);
        }
        
        /// <summary>
        /// Returns the first key under parentIndex that carries tokenIndex, or -1 if there is none.
        /// A negative parent index starts the scan at 0.
        /// </summary>
        public int FindKeyIndex(int parentIndex, int tokenIndex)
        {
            int count = _keys.Count;
            int start = parentIndex > 0 ? parentIndex : 0;
            for (int i = start; i < count; i++)
            {
                var key = _keys[i];
                if (key.IndexParent == parentIndex && key.IndexToken == tokenIndex)
                    return i;
            }
            return -1;
        }
    
        /// <summary>
        /// Returns the first child of the parent in creation order, or -1 when the parent has no
        /// children.
        /// </summary>
        public int FindKeyIndexFirstChild(int parentIndex)
        {
            int size = _keys.Count;
            int first = parentIndex > 0 ? parentIndex : 0;
            for (int i = first; i < size; i++)
            {
                if (_keys[i].IndexParent == parentIndex)
                    return i;
            }
            return -1;
        }
    
        /// <summary>
        /// The root's parent index of -1 maps to slot 0, so the root is its own parent.
        /// </summary>
        public Key FindParentKey(Key source) => _keys[source.IndexParent < 0 ? 0 : source.IndexParent];
    
        public Key Create(Key parent, string token)
        {
            int indexToken = _tokens.AppendToken(token);
            // When the same token already sits under this parent, the existing key is returned and
            // nothing is added.
            int indexKey = FindKeyIndex(parent.IndexPlacement, indexToken);
            if (indexKey != -1) 
                return _keys[indexKey];

            int size = _keys.Count;
            int siblingKeyIndex = FindKeyIndexFirstChild(parent.IndexPlacement);
            // An only child points its sibling link at its own slot.
            if (siblingKeyIndex == -1) siblingKeyIndex = size;
            else
            {
                // Sibling links increase until the last-created child, whose link wraps back to
                // the first child. Example: children A=1 and B=2 form the ring 1→2→1. Adding C at
                // slot 3 walks 1→2, rewrites B to point at 3 and gives C the link 1, so the ring
                // becomes 1→2→3→1.
                while (_keys[siblingKeyIndex].IndexSibling > siblingKeyIndex)
                    siblingKeyIndex = _keys[siblingKeyIndex].IndexSibling;
                var sibling = _keys[siblingKeyIndex];
                // Key is immutable, so the last sibling is replaced by a copy whose link points to
                // the new slot.
                _keys[siblingKeyIndex] = new Key(sibling.IndexToken, sibling.IndexPlacement, sibling.IndexParent, size, sibling.Level);
                siblingKeyIndex = sibling.IndexSibling;
            }

            // Placement is the new slot. Level is one deeper than the parent's, and the root is
            // level 1.
            var key = new Key(indexToken, size, parent.IndexPlacement, siblingKeyIndex, parent.Level + 1);
            _keys.Add(key);
            return key;
        }
    }
}
