/*
 * Sends game analytics events to every registered sender. A caller passes an AnalyticEventType,
 * which is mapped to a configured name through a dictionary built from the settings. The player
 * id, a shifted timestamp and app versions can be added to the parameters, and the same parameters
 * object then goes to each sender in list order. Types sent through TrySendUniqueCustomEvent are
 * recorded in a save list under the settings key, and a later call for a type in that list does
 * nothing. Initialize, the IInitializable hook, loads that list.
 */
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Data.CustomAnalytics;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Statistics;
using CR.DataService;
using BRAMENEX.DateTimeService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Analytics
{
    public class AnalyticsController : IAnalyticsController, IInitializable
    {
        /// <summary>
        /// Every event goes to each sender in this list, in list order. If the list is empty,
        /// sending builds the parameters and then sends nothing.
        /// </summary>
        private readonly List<IAnalyticsSender> _analyticsSenders;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly IAppVersionProvider _appVersionProvider;
        private readonly IBackendAuthorizationController _backendAuthorizationController;
        private readonly AnalyticsSettings _analyticsSettings;
        private readonly IDataService _dataService;

        /// <summary>
        /// Built once from the settings. An event type missing from it is sent under an empty name,
        /// as GetEventName returns string.Empty.
        /// </summary>
        private readonly Dictionary<AnalyticEventType, string> _eventNames;
        /// <summary>
        /// Set in Initialize and appended to by SaveEventSend. It may still be null if Initialize
        /// has not run, and both IsEventSaved and SaveEventSend allow for that.
        /// </summary>
        private AnalyticsSaveData _saves;

        public AnalyticsController(
            List<IAnalyticsSender> analyticsSenders,
            IDateTimeProvider dateTimeProvider,
            IAppVersionProvider appVersionProvider,
            IBackendAuthorizationController backendAuthorizationController,
            AnalyticsSettings analyticsSettings,
            IDataService dataService
        )
        {
            _dataService = dataService;
            _analyticsSettings = analyticsSettings;
            _analyticsSenders = analyticsSenders;
            _dateTimeProvider = dateTimeProvider;
            _appVersionProvider = appVersionProvider;
            _backendAuthorizationController = backendAuthorizationController;

            // Senders receive the log flag here in the constructor, before any caller can reach
            // this object.
            foreach (IAnalyticsSender analyticsSender in _analyticsSenders)
            {
                analyticsSender.Initialize(_analyticsSettings.IsLogEnabledInSenders);
            }

            // ToDictionary throws if the settings list the same event type twice, so duplicate
            // keys fail at construction.
            _eventNames = analyticsSettings.AnalyticEventNames.ToDictionary((x) => x.Key, (x) => x.Value);
        }

        public void Initialize()
        {
            _dataService.TryGet(_analyticsSettings.SaveKey, out _saves, new AnalyticsSaveData
                {SavedEvents = new List<AnalyticEventType>(3)});
        }

        public void SendCustomEvent(AnalyticEventType eventType, bool addCommonParams = true)
        {
            // A fresh parameters object on each call lets the common keys be added without
            // colliding with keys from earlier calls.
            SendCustomEvent(eventType, new CustomAnalyticsParameters(), addCommonParams);
        }

        public void SendCustomEvent(AnalyticEventType eventType, CustomAnalyticsParameters parameters, bool addCommonParams = true)
        {
            string eventName = GetEventName(eventType);

            if (addCommonParams)
            {
                // This writes into the caller's object. If it already holds PlayerId, Timestamp or
                // either version key, or is reused for a second call, Dictionary.Add throws.
                AddCommonParams(parameters);
            }
            
            foreach (IAnalyticsSender analyticsSender in _analyticsSenders)
            {
                analyticsSender.SendCustomEvent(eventName, parameters);
            }
        }

        /// <summary>
        /// A type already in the saved list returns without sending. Otherwise it sends first and
        /// records afterwards, so if a sender throws, the type is not saved and the next call tries
        /// again.
        /// </summary>
        public void TrySendUniqueCustomEvent(AnalyticEventType eventType)
        {
            if (IsEventSaved(eventType))
            {
                return;
            }
            
            SendCustomEvent(eventType);
            SaveEventSend(eventType);
        }

        private void AddCommonParams(CustomAnalyticsParameters parameters)
        {
            string userId = _backendAuthorizationController.UserData?.UserId;
            // A missing user or a blank id is sent as the literal text null rather than left out.
            string formattedPlayerId = string.IsNullOrWhiteSpace(userId) ? "null" : userId;
            parameters.AddParameter("PlayerId", formattedPlayerId);
            
            // Shifts the provider's time by three hours before formatting. For example, 22:15:00
            // becomes 01:15:00, with the day moved forward.
            var dateTimeNowForPlus3 = _dateTimeProvider.Now.AddHours(3);
            string dateString = dateTimeNowForPlus3.ToString("dd.MM.yyyy HH:mm:ss");
            parameters.AddParameter("Timestamp", dateString);
            
            string defaultClientVersion = UnityWebRequestHelper.ClientVersionValue;
            
            // Each version falls back to UnityWebRequestHelper.ClientVersionValue when the
            // provider returns null, empty or whitespace.
            string installVersion = string.IsNullOrWhiteSpace(_appVersionProvider.InstallVersion)
                ? defaultClientVersion
                : _appVersionProvider.InstallVersion;
            
            string currentVersion = string.IsNullOrWhiteSpace(_appVersionProvider.CurrentVersion)
                ? defaultClientVersion
                : _appVersionProvider.CurrentVersion;
            
            parameters.AddParameter("AppInstallVersion", installVersion);
            parameters.AddParameter("AppCurrentVersion", currentVersion);
        }

        private string GetEventName(AnalyticEventType eventType)
        {
            if (!_eventNames.TryGetValue(eventType, out string eventName))
            {
                return string.Empty;
            }

            return eventName;
        }
        
        private void SaveEventSend(AnalyticEventType eventType)
        {
            // Recreates the save or its list if loading left them null, so recording does not fail
            // on a missing save.
            _saves ??= new AnalyticsSaveData();
            _saves.SavedEvents ??= new List<AnalyticEventType>();
            _saves.SavedEvents.Add(eventType);
            
            _dataService.Save(_analyticsSettings.SaveKey, _saves);
        }
        
        private bool IsEventSaved(AnalyticEventType eventType)
        {
            return _saves is {SavedEvents: not null} && _saves.SavedEvents.Contains(eventType);
        }
    }
}
