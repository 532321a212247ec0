/*
 * Coordinates saving to the backend. It starts waiting for backend authorization, loads data from
 * the server asynchronously and attempts a save, and IsCanSave reports whether saving is possible.
 */
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using LORNEREX.Runtime.Infrastructure.DataService;
using LORNEREX.Runtime.Meta;
using Cysharp.Threading.Tasks;

using Newtonsoft.Json;

namespace LORNEREX.Runtime.Infrastructure.DataService
{
    public interface IBackendSavePreparingToSendService
    {
        void StartWaitBackendAuthorize();
        UniTask LoadDataFromServerAsync();
        void TrySave();
        bool IsCanSave();
    }
}
