/*
 * Supplies the current time, always in UTC, through the IDateTimeProvider interface.
 */
using System;

namespace BRAMENEX.DateTimeService
{
    public sealed class DateTimeProvider : IDateTimeProvider
    {
        public DateTime Now => DateTime.UtcNow;
    }
}
