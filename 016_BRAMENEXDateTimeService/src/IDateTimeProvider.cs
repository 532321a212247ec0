/*
 * Declares the read-only current-time property, which DateTimeProvider implements with UTC values.
 */
using System;

namespace BRAMENEX.DateTimeService
{
    public interface IDateTimeProvider
    {
        DateTime Now { get; }
    }
}
