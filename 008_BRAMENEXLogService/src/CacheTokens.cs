/*
 * Deduplicates path segments into an append-only list, so each distinct string keeps one stable
 * index. Lookups are linear scans using ordinal string equality.
 */
using System.Collections.Generic;

namespace BRAMENEX.LogService
{
    public class CacheTokens
    {
        private readonly List<string> _tokens = new List<string>();
        
        /// <summary>
        /// Returns the index of a known token. Otherwise it interns the string, appends it and
        /// returns Count - 1.
        /// </summary>
        public int AppendToken(string token)
        {
            int tokenIndex = FindTokenIndex(token);
        
            if (tokenIndex == -1)
            {
                token = string.Intern(token);
                _tokens.Add(token);
                tokenIndex = _tokens.Count - 1;
            }
            
            return tokenIndex;
        }
        
        /// <summary>
        /// Negative indices, such as the root key's -1, render as "root".
        /// </summary>
        public string FindToken(int index) => index < 0 ? "root" : _tokens[index];

        public int FindTokenIndex(string token)
        {
            int size = _tokens.Count;
            for (int u = 0; u < size; u++)
            {
                if (string.Equals(token, _tokens[u]))
                    return u;
            }

            return -1;
        }
    }
}
