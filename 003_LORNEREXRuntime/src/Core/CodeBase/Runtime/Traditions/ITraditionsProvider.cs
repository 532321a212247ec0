/*
 * Contract exposing a read-only list of bear traditions and an asynchronous InitializeAsync that
 * returns a UniTask.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Traditions.Models;
using Cysharp.Threading.Tasks;

namespace LORNEREX.Runtime.Core.CodeBase.Runtime.Traditions
{
    public interface ITraditionsProvider
    {
        public IReadOnlyList<BearTraditionModel> Traditions { get; }
        
        public UniTask InitializeAsync();
    }
}
