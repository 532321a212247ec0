/*
 * Extension methods that turn a message and a level into a LogEvent and hand it to the shared
 * Configuration. Each Log overload stamps the current time and replaces a null level with ALL. It
 * also walks the source type's full name through the token and key caches, so the event carries
 * its key path. Configuration must be assigned before any call, because every overload
 * dereferences it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRAMENEX.LogService
{
    public static class Logger
    {
        /// <summary>
        /// Static, so one configuration and one pair of caches serve every caller.
        /// </summary>
        public static LoggerConfiguration Configuration;

        public static void Log<TSource>(this object message, LogLevel level)
        {
            var unityLogEvent = new LogEvent()
            {
                Level = level ?? LogLevel.All, 
                TimeStamp = DateTime.Now,
                SourceType = typeof(TSource), 
                Indexes = new List<int>() 
            };
            
            UnwindNamespace(typeof(TSource), ref unityLogEvent);
            Configuration.AppendEvent<TSource>(unityLogEvent, message);
        }

        public static void Log(this object message, Type callerType, LogLevel level)
        {
            var fakeUnityLogEvent = new LogEvent()
            {
                Level = level ?? LogLevel.All, 
                TimeStamp = DateTime.Now,
                SourceType = callerType, 
                Indexes = new List<int>() 
            };
            
            UnwindNamespace(callerType, ref fakeUnityLogEvent);
            // These arguments bind to the generic AppendEvent, with TSource = Type and the caller
            // type as the source. Output is therefore labeled from the event's SourceType, which
            // holds that same type.
            Configuration.AppendEvent(fakeUnityLogEvent, message, callerType, null);
        }

        public static void Log<TSource>(this object message, LogLevel level, TSource source) => Log(message, level, source, null);

        public static void Log<TSource>(this object message, LogLevel level, TSource source, Exception exception)
        {
            var unityLogEvent = new LogEvent()
            {
                Level = level ?? LogLevel.All, 
                TimeStamp = DateTime.Now,
                SourceType = typeof(TSource), 
                Indexes = new List<int>() 
            };
            
            UnwindNamespace(typeof(TSource), ref unityLogEvent);
            Configuration.AppendEvent(unityLogEvent, message, source, exception);
        }

        /// <summary>
        /// Splits the full name on dots and descends from the root one segment at a time. Example:
        /// on empty caches, BRAMENEX.LogService.Logger adds tokens 0, 1 and 2 to Indexes. It ends
        /// at the key in slot 3, whose parent chain is slot 2, slot 1, then the root. A null
        /// FullName leaves the event at the root key.
        /// </summary>
        private static void UnwindNamespace(Type type, ref LogEvent @event)
        {
            var values = type.FullName?.Split('.') ?? Array.Empty<string>();
            
            @event.SourceKey = Key.Root;
            
            foreach (string value in values)
            {
                int indexToken = Configuration.CacheTokens.AppendToken(value);
                @event.Indexes.Add(indexToken);
                @event.SourceKey = Configuration.CacheKeys.Create(@event.SourceKey, value); 
            }
        }

        /// <summary>
        /// True when source is key itself or any non-root ancestor of key. The walk stops before
        /// the root, so a root source or a root key never matches.
        /// </summary>
        public static bool IsSuperOf(this Key source, Key key)
        {
            for (Key parent = key; !parent.IsRoot; parent = parent.GetParent())
            {
                if (source.IndexPlacement == parent.IndexPlacement) return true;
            }
            return false;
        }

        /// <summary>
        /// The root is its own parent; any other key reads its parent slot from the key cache.
        /// </summary>
        public static Key GetParent(this Key source) => source.IsRoot 
            ? Key.Root 
            : Configuration.CacheKeys.FindParentKey(source);

        /// <summary>
        /// Builds a type's key without logging anything, but it adds the type's segments to the
        /// caches as a side effect.
        /// </summary>
        public static Key ToKey(this Type source)
        {
            var fakeUnityLogEvent = new LogEvent()
            {
                Level = LogLevel.All, 
                TimeStamp = DateTime.Now,
                Indexes = new List<int>() 
            };
            UnwindNamespace(source, ref fakeUnityLogEvent);
            return fakeUnityLogEvent.SourceKey;
        }
    }
}
