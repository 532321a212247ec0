/*
 * Loads the tradition list once at startup and exposes it through Traditions. It chooses among
 * three sources in order: the backend, a locally saved cache, then the TraditionsDatabase asset. A
 * successful backend or cache load is written back to the cache under one key. Traditions starts
 * as an empty list, so callers that read it before InitializeAsync completes see no entries.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Traditions.Models;
using LORNEREX.Runtime.Data;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using CR.DataService;
using Cysharp.Threading.Tasks;
using BRAMENEX.LogService;
using UnityEngine;
using LinqExtensions = Sirenix.Utilities.LinqExtensions;

namespace LORNEREX.Runtime.Core.CodeBase.Runtime.Traditions
{
    public sealed class TraditionsProvider : ITraditionsProvider
    {
        private const string DataKey = "TraditionsCache";
        
        private readonly TraditionsDatabase _database;
        private readonly DebugSettings _debugSettings;
        private readonly IBackendRequestsWrapper _requests;
        private readonly IDataService _dataService;

        public IReadOnlyList<BearTraditionModel> Traditions { get; private set; } = new List<BearTraditionModel>();

        public TraditionsProvider(TraditionsDatabase database, DebugSettings debugSettings, 
            IBackendRequestsWrapper requests, IDataService dataService)
        {
            _database = database;
            _debugSettings = debugSettings;
            _requests = requests;
            _dataService = dataService;
        }

        public async UniTask InitializeAsync()
        {
            // In the editor, unless the debug settings ask for online data, the built-in asset is
            // used directly, with no request and no cache write.
            if (Application.isEditor && _debugSettings.LoadOnlineData == false)
            {
                Traditions = _database.Traditions;
                return;
            }
            
            var tokenSource = new System.Threading.CancellationTokenSource();
            List<BearTraditionModel> traditions = await _requests.GetTraditionsListAsync(tokenSource.Token, force: false);
            // A null or empty backend result counts as a failure, so an empty server list never
            // overwrites the cache.
            if (LinqExtensions.IsNullOrEmpty(traditions))
            {
                if (_dataService.TryGet(DataKey, out traditions))
                {
                    LogService.Log<TraditionsProvider>("Используется закэшированный список традиций", LogLevel.Debug);
                }
                else
                {
                    // Neither the backend nor the cache produced data, so this path returns early
                    // and saves nothing.
                    LogService.Log<TraditionsProvider>("Используется зашитый в билд список традиций", LogLevel.Debug);
                    Traditions = _database.Traditions;
                    return;
                }
            }
            
            // Reached with either fresh backend data or the cached list, so a cache hit is saved
            // again unchanged.
            Traditions = traditions;
            _dataService.Save(DataKey, traditions);
        }
    }
}
