/*
 * Holds the token and key caches, the filter list and the appenders, and decides for each event
 * whether it goes to every appender. Filters act as exclusions: an event is written only when
 * every filter rejects it, and it is dropped as soon as one filter matches. With no filters, each
 * event goes straight to the appenders. Namespace and class filters come from JSON files in the
 * streaming assets folder. Each entry's UniqueFullName is matched as a substring against type full
 * names in this assembly, and each matching type yields its own filter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace BRAMENEX.LogService
{
    public class LoggerConfiguration
    {
        private readonly List<IAppender> _appenders;
        public readonly CacheKeys CacheKeys;
        public readonly CacheTokens CacheTokens;
        private readonly List<Filter> _filters;

        /// <summary>
        /// CacheKeys receives this CacheTokens, so keys and tokens share one index space. The
        /// appender list starts with one EditorAppender.
        /// </summary>
        public LoggerConfiguration()
        {
            CacheTokens = new CacheTokens();
            CacheKeys = new CacheKeys(CacheTokens);
            _filters = new List<Filter>();
            _appenders = new List<IAppender>{new EditorAppender()};
        }

        /// <summary>
        /// Example: with filters [A, B], if A matches the event the loop stops and nothing is
        /// written. If both reject it, isOtherwise stays true and the event is written once.
        /// </summary>
        public void AppendEvent<TSource>(LogEvent @event, object message, TSource source, Exception exception = null)
        {
            if (!_filters.Any())
            {
                LogToAllAppenders(@event, message, source, exception);
            }
            
            // Starts as false, so an empty filter list, already handled above, does not append the
            // event a second time.
            bool isOtherwise = false;

            foreach (var currentFilter in _filters)
            {
                isOtherwise = !currentFilter.CheckFilter(@event);
                
                if (!isOtherwise)
                {
                    break;
                }
            }

            if (isOtherwise)
            {
                LogToAllAppenders(@event, message, source, exception);    
            }
        }
        
        public void AppendEvent<TSource>(LogEvent @event, object message)
        {
            if (!_filters.Any())
            {
                LogToAllAppenders<TSource>(@event, message);
            }
            
            bool isOtherwise = false;

            foreach (var currentFilter in _filters)
            {
                isOtherwise = !currentFilter.CheckFilter(@event);
                
                if (!isOtherwise)
                {
                    break;
                }
            }

            if (isOtherwise)
            {
                LogToAllAppenders<TSource>(@event, message);    
            }
        }
        
        /// <summary>
        /// Applies the same filter rule as the generic overloads, but appenders receive the caller
        /// type instead of a type argument.
        /// </summary>
        public void AppendEvent(Type callerType, LogEvent @event, object message)
        {
            if (!_filters.Any())
            {
                LogToAllAppenders(callerType, @event, message);
            }
            
            bool isOtherwise = false;

            foreach (var currentFilter in _filters)
            {
                isOtherwise = !currentFilter.CheckFilter(@event);
                
                if (!isOtherwise)
                {
                    break;
                }
            }

            if (isOtherwise)
            {
                LogToAllAppenders(callerType, @event, message);    
            }
        }
        
        /// <summary>
        /// Reads NamespaceFilter.json if it exists and returns this, so calls can be chained. A
        /// missing file adds nothing.
        /// </summary>
        public LoggerConfiguration AddNamespaceFilters()
        {
            if (TryGetNamespaceFiltersFormFile(out var filterList))
            {
                CreateNamespaceFilters(filterList);
            }
            return this;
        }
        
        public LoggerConfiguration AddClassFilters()
        {
            if (TryGetClassFiltersFormFile(out var filterList))
            {
                CreateClassFilters(filterList);
            }
            return this;
        }
        
        /// <summary>
        /// Returns the configuration without adding any filter.
        /// </summary>
        public LoggerConfiguration AddLevelFilters()
        {
            return this;
        }
        
        /// <summary>
        /// Sends the event to the four-argument generic Append of each appender, in registration
        /// order.
        /// </summary>
        private void LogToAllAppenders<TSource>(LogEvent @event, object message, TSource source, Exception exception = null)
        {
            foreach (IAppender appender in _appenders)
            {
                appender.Append(@event, message, source, exception);
            }
        }
        
        private void LogToAllAppenders(Type callerType, LogEvent @event, object message)
        {
            foreach (IAppender appender in _appenders)
            {
                appender.Append(callerType, @event, message);
            }
        }
        
        private void LogToAllAppenders(Type callerType, LogEvent @event, object message, object source, Exception exception = null)
        {
            foreach (IAppender appender in _appenders)
            {
                appender.Append(callerType, @event, message, source, exception);
            }
        }
        
        private void LogToAllAppenders<TSource>(LogEvent @event, object message)
        {
            foreach (IAppender appender in _appenders)
            {
                appender.Append(@event, message);
            }
        }

        /// <summary>
        /// Filters keep their insertion order, which is the order AppendEvent checks them in.
        /// </summary>
        public void AddFilter(Filter filter) => _filters.Add(filter);

        /// <summary>
        /// Adds a LevelFilter at Debug. Under the exclusion rule, events at Debug and below are
        /// then dropped.
        /// </summary>
        private void CreateLevelFilters()
        {
            _filters.Add(new LevelFilter(LogLevel.Debug));
        }

        /// <summary>
        /// Every ChangedItems entry is expanded, whether or not IsActive is set. Each matched type
        /// becomes a NamespaceFilter keyed to that type's own key path, so it matches events from
        /// that type.
        /// </summary>
        private void CreateNamespaceFilters(FilterList namespacesList)
        {
            var listOfFilters = namespacesList.ChangedItems
                .Select(filterData => GetFilterTypesByName(filterData.UniqueFullName))
                .SelectMany(typesOfTargetFilter => typesOfTargetFilter, 
                    (typesOfTargetFilter, type) => new NamespaceFilter(type.ToKey()));

            foreach (var filter in listOfFilters)
            {
                AddFilter(filter);
            }
        }

        /// <summary>
        /// Each matched type becomes a ClassFilter that compares full names exactly. The loose
        /// substring matching happens earlier, in the type lookup.
        /// </summary>
        private void CreateClassFilters(FilterList list)
        {
            var listOfFilters = list.ChangedItems
                .Select(filterData => GetFilterTypesByName(filterData.UniqueFullName))
                .SelectMany(typesOfTargetFilter => typesOfTargetFilter, 
                    (typesOfTargetFilter, type) => new ClassFilter(type));

            foreach (var filter in listOfFilters)
            {
                AddFilter(filter);
            }
        }

        /// <summary>
        /// Reads the whole file and parses it with JsonUtility into a FilterList. A missing file
        /// returns false with a null list.
        /// </summary>
        private static bool TryGetNamespaceFiltersFormFile(out FilterList namespacesList)
        {
            var pathToFile = Path.Combine(Application.streamingAssetsPath, "EditorWindows/LogService", "NamespaceFilter.json");

            if (File.Exists(pathToFile))
            {
                var serializedNamespacesList = File.ReadAllText(pathToFile);
                namespacesList = JsonUtility.FromJson<FilterList>(serializedNamespacesList);
                return true;
            }
            else
            {
                namespacesList = null;
                return false;
            }
        }

        private static bool TryGetClassFiltersFormFile(out FilterList filterList)
        {
            var pathToFile = Path.Combine(Application.streamingAssetsPath, "EditorWindows/LogService", "ClassFilter.json");

            if (File.Exists(pathToFile))
            {
                var serializedFilterList = File.ReadAllText(pathToFile);
                filterList = JsonUtility.FromJson<FilterList>(serializedFilterList);
                return true;
            }
            else
            {
                filterList = null;
                return false;
            }
        }

        /// <summary>
        /// Keeps visible classes and interfaces whose full name contains the given text. Example:
        /// "Filter" matches ClassFilter, FilterData, LevelFilter and every other visible class with
        /// Filter in its full name. Structs such as Key and LogEvent never match.
        /// </summary>
        private List<Type> GetFilterTypesByName(string fullTypeName)
        {
            return Assembly.GetAssembly(typeof(LoggerConfiguration)).GetTypes()
                .Where(type => type.IsClass || type.IsInterface)
                .Where(type => type.IsVisible)
                .Where(type => type.FullName != null && type.FullName.Contains(fullTypeName))
                .ToList();
        }
    }
}
