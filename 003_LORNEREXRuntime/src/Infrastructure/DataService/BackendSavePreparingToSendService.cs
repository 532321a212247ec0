/*
 * Keeps the encoder, data service, authorization, request and comparer dependencies for backend
 * saves and ties server loading to authorization: StartWaitBackendAuthorize subscribes to
 * AfterAuthorization, each raise runs LoadDataFromServerAsync, and Dispose removes the handler.
 * Loading and saving only log warnings, and IsCanSave reports the _isLoaded field.
 */
using System;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using CR.DataService;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace LORNEREX.Runtime.Infrastructure.DataService
{
    using Debug = UnityEngine.Debug;

    public class BackendSavePreparingToSendService : IBackendSavePreparingToSendService, IDisposable
    {
        private readonly IDataEncoder _encoder;
        private readonly IDataService _dataService;
        private readonly IBackendAuthorizationController _backendAuthorizationController;
        private readonly IBackendRequestsWrapper _backendRequestsWrapper;
        private readonly IDataComparer _dataComparer;

        private readonly bool _isLoaded;
        
        public BackendSavePreparingToSendService(IDataEncoder encoder, IDataService dataService, IBackendAuthorizationController backendAuthorizationController,
            IBackendRequestsWrapper backendRequestsWrapper, IDataComparer dataComparer)
        {
            _dataComparer = dataComparer;
            _backendRequestsWrapper = backendRequestsWrapper;
            _backendAuthorizationController = backendAuthorizationController;
            _encoder = encoder;
            _dataService = dataService;
        }

        public async UniTask LoadDataFromServerAsync()
        {
            Debug.LogWarning("LoadDataFromServerAsync is disabled");
        }
        
        public void Dispose()
        {
            if (_backendAuthorizationController != null)
            {
                // The null check lets Dispose run even without a controller; removing a handler
                // that was never added does nothing.
                _backendAuthorizationController.AfterAuthorization -= OnAuthorizedAsync;
            }
        }

        public void StartWaitBackendAuthorize()
        {
            // Each call adds another subscription, so calling it twice runs the load twice per
            // authorization, while Dispose removes only one of them.
            _backendAuthorizationController.AfterAuthorization += OnAuthorizedAsync;
        }
        
        /// <summary>
        /// async void lets this match the event's handler signature; the raiser does not wait for
        /// the load to finish.
        /// </summary>
        private async void OnAuthorizedAsync()
        {
            await LoadDataFromServerAsync();
        }
        
        public void TrySave()
        {
            Debug.LogWarning("TrySave is disabled");
        }

        public bool IsCanSave()
        {
            return _isLoaded;
        }
    }
}
