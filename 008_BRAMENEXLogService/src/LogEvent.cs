using System;
using System.Collections.Generic;

namespace BRAMENEX.LogService
{
    /// <summary>
    /// Represents a single logging event.
    /// </summary>
    public struct LogEvent
    {
        public DateTime TimeStamp;
        public LogLevel Level;
        public Key SourceKey;
        public Type SourceType;
        /// <summary>
        /// Token indexes of the full-name segments, in order. Copies of the struct share this list.
        /// </summary>
        public List<int> Indexes;
    }
}
