/*
 * Filter that matches events whose level is at or below the threshold, with levels ordered by
 * their numeric values.
 */
namespace BRAMENEX.LogService
{
    public class  LevelFilter : Filter
    {
        private readonly LogLevel _thresholdLevel;

        public LevelFilter(LogLevel thresholdLevel) => _thresholdLevel = thresholdLevel;

        public override bool CheckFilter(LogEvent @event)
        {
            // Example: with a Debug threshold, DEBUG, FINER and ALL match, while WARN does not.
            return @event.Level <= _thresholdLevel;
        }
    }
}
