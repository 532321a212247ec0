/*
 * Links and unlinks the player with Talent asynchronously, each reporting an ELoginResult. It
 * exposes the linked ID and status, and raises an event before an external link opens.
 */
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using Cysharp.Threading.Tasks;
using System.Threading;
using System;

namespace LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces
{
    public interface ITalentAuthorizationController
    {
        event Action OnBeforeOpenExternalLink;
        
        bool IsAuthorized { get; }
        string TalentId { get; }
        
        UniTask<ELoginResult> AuthorizeAsync(CancellationToken cancellationToken);

        UniTask<ELoginResult> UnauthorizeAsync(CancellationToken cancellationToken);
    }
}
