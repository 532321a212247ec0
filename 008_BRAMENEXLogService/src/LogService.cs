/*
 * Static entry points that forward a string message and level to the Logger extension methods.
 * Those methods build the event and pass it through the configured filters and appenders.
 */
using System;

namespace BRAMENEX.LogService
{
    public static class LogService
    {
        public static void Log<TSource>(string message, LogLevel logLevel)
        {
            message.Log<TSource>(logLevel);
        }
        
        /// <summary>
        /// Takes the source as a runtime Type rather than a type argument.
        /// </summary>
        public static void Log(Type caller, string message, LogLevel logLevel)
        {
            message.Log(caller, logLevel);
        }
        
        public static void Log<TSource>(string message, LogLevel logLevel, TSource source)
        {
            message.Log(logLevel, source);
        }
        
        public static void Log<TSource>(string message, LogLevel logLevel, TSource source, Exception exception)
        {
            message.Log(logLevel, source, exception);
        }
    }
}
