/*
 * Filter that matches events whose source type has exactly the same full name as the given type.
 */
using System;

namespace BRAMENEX.LogService
{
    public class ClassFilter : Filter
    {
        private readonly Type _treshold;

        public ClassFilter(Type treshold) => _treshold = treshold;

        public override bool CheckFilter(LogEvent @event)
        {
            // Compares full-name strings rather than Type instances.
            return @event.SourceType.FullName == _treshold.FullName;
        }
    }
}
