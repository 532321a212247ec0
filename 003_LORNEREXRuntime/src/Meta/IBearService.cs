/*
 * Manages meta-layer bears: the list of all bears, the profile bear and its info, gender, level
 * and experience. It also locks and unlocks passive abilities, active abilities and tools for each
 * bear, and refreshes experience asynchronously with a cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Gameplay.Services;
using Cysharp.Threading.Tasks;

using Newtonsoft.Json.Linq;

namespace LORNEREX.Runtime.Meta
{
    public interface IBearService
    {
        IReadOnlyList<BearID> AllBears { get; }
        /// <summary>
        /// Raised with the ID of the bear that levelled up.
        /// </summary>
        public event Action<BearID> OnBearLevelUp;

        BearID ProfileBear { get; }
        BearInfo Info { get; }
        BearGender Gender { get; }
        public int Level { get; }
        public int Exp { get; }
        int ExpForLevelUp { get; }
        float ExpPercent { get; }

        BearGender GetGender(BearID bear);
        BearInfo GetInfo(BearID bear);
        
        void SelectBear(BearID bear);
        void ChangeGender(BearGender gender);
        /// <summary>
        /// The parameterless members describe one bear, while the BearID overloads (GetGender,
        /// GetInfo, ChangeGender, GetExpForLevelUp) address any bear.
        /// </summary>
        void ChangeGender(BearID bear, BearGender gender);
        void UnlockPassiveAbility(BearID bear, PassiveAbilityID id);
        void UnlockActiveAbility(BearID bear, ActiveAbilityID id);
        void UnlockTool(BearID bear, ToolID id);
        void LockPassiveAbility(BearID bear, PassiveAbilityID id);
        void LockActiveAbility(BearID bear, ActiveAbilityID id);
        void LockTool(BearID bear, ToolID id);
        public int GetExpForLevelUp(BearID bear);
        void Initialize();
        UniTask UpdateBearsExperience(CancellationToken token);
    }
}
