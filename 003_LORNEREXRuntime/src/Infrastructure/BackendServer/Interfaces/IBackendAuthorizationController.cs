/*
 * Manages backend authorization: a status flag, a post-authorization event and user data. It also
 * offers an asynchronous backend-availability check, login by default or with explicit
 * credentials, adding headers to a UnityWebRequest and refreshing user data.
 */
using System;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using Cysharp.Threading.Tasks;
using System.Threading;
using UnityEngine.Networking;

namespace LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces
{
    public interface IBackendAuthorizationController
    {
        bool IsAuthorized { get; }
        
        event Action AfterAuthorization;

        BackendUserData UserData { get; }

        UniTask<bool> CanUseBackend(CancellationToken cancellationToken);

        UniTask<ELoginResult> TryAuthorizeAsync(CancellationToken cancellationToken);
        /// <summary>
        /// Returns nothing, so any headers go onto the request object that is passed in.
        /// </summary>
        void AddAuthorizationHeaders(UnityWebRequest request);
        UniTask<ELoginResult> AuthorizeWithAsync(string userId, string userSecret, CancellationToken token);
        UniTask RequestNewUserData(CancellationToken cancellationToken);
    }
}
