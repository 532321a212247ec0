/*
 * Filter that matches events whose source key is the threshold key or lies beneath it in the key
 * tree.
 */
namespace BRAMENEX.LogService
{
    public class NamespaceFilter : Filter
    {
        private readonly Key _threshold;
        
        public NamespaceFilter(Key threshold) => _threshold = threshold;

        public override bool CheckFilter(LogEvent @event)
        {
            // Ancestry is resolved through the caches of the shared Logger.Configuration.
            return Logger.IsSuperOf(_threshold, @event.SourceKey);
        }
    }
}
