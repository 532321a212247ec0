/*
 * Contract for the tool list: an async InitializeAsync, a read-only list of all tools, and the
 * tools of one bear's tradition.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Tools.Models;
using LORNEREX.Runtime.Gameplay.Logic;
using Cysharp.Threading.Tasks;

namespace LORNEREX.Runtime.Core.CodeBase.Runtime.Tools
{
    public interface IToolsProvider
    {
        public IReadOnlyList<ToolModel> Tools { get; }
        
        public UniTask InitializeAsync();
        
        public IReadOnlyList<ToolModel> GetTraditionTools(BearID bear);
    }
}
