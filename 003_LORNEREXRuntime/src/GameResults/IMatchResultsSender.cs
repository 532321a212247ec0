/*
 * Asynchronously yields a MatchResult wrapped in the project's Result type.
 */
using LORNEREX.Runtime.Common;
using Cysharp.Threading.Tasks;

namespace LORNEREX.Runtime.GameResults
{
    public interface IMatchResultsSender
    {
        UniTask<Result<MatchResult>> GetMatchResult();
    }
}
