/*
 * Base type for predicates that decide whether an event matches.
 */
namespace BRAMENEX.LogService 
{
    public abstract class Filter
    {
        public abstract bool CheckFilter(LogEvent @event);
    }
}
