/*
 * Output target for every event the configuration lets through. Its overloads cover a
 * type-argument source, a runtime caller type, an extra source value and an exception.
 */
using System;

namespace BRAMENEX.LogService
{
    /// <summary>
    /// Represents Logger's appender entity.
    /// </summary>
    public interface IAppender
    {
        void Append<TMessage>(LogEvent @event, TMessage message);
        /// <summary>
        /// The caller-type overloads let output name a Type that is known only at run time.
        /// </summary>
        void Append(Type callerType,LogEvent @event, object message);
        void Append<TMessage, TSource>(LogEvent @event, TMessage message, TSource source);
        void Append<TMessage, TSource>(LogEvent @event, TMessage message, TSource source, Exception exception);
        void Append(Type callerType, LogEvent @event, object message, object source, Exception exception);
    }
}
