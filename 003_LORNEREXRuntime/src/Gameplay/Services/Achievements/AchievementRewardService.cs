/*
 * Grants and revokes achievement rewards by unlocking or locking a bear's passive ability, active
 * ability and tool through the bear service. A reward goes to every bear or to one bear. For one
 * bear, GetBearForReward chooses the achievement's target bear, else the controller's current
 * bear, else the profile bear. Removal mirrors granting step by step with the matching Lock calls.
 */
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Meta;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Services.Achievements
{
    public sealed class AchievementRewardService
    {
        private readonly IBearService _bearService;
        private readonly IBearController _bearController;

        /// <summary>
        /// The bear controller is optional and may be null; GetBearForReward then falls back to the
        /// profile bear.
        /// </summary>
        public AchievementRewardService(IBearService bearService, [InjectOptional] IBearController bearController)
        {
            _bearService = bearService;
            _bearController = bearController;
        }

        public void GiveReward(AchievementStaticDataBase data)
        {
            AchievementRewardModel rewardModel = data.Reward;
            if (!rewardModel.ForAllBears)
            {
                BearID bear = GetBearForReward(data);
                GiveRewardForBear(bear, rewardModel);
                return;
            }

            foreach (BearID bear in _bearService.AllBears)
            {
                GiveRewardForBear(bear, rewardModel);
            }
        }

        private void GiveRewardForBear(BearID bear, AchievementRewardModel reward)
        {
            // The three reward kinds are checked on their own, so one reward can grant any
            // combination of them.
            if (reward.HasPassiveReward)
            {
                _bearService.UnlockPassiveAbility(bear, reward.Passive);
            }

            if (reward.HasActiveReward)
            {
                _bearService.UnlockActiveAbility(bear, reward.Active);
            }

            if (reward.HasToolReward)
            {
                _bearService.UnlockTool(bear, reward.Tool);
            }
        }

        public void RemoveReward(AchievementStaticDataBase data)
        {
            AchievementRewardModel rewardModel = data.Reward;
            if (!rewardModel.ForAllBears)
            {
                BearID bear = GetBearForReward(data);
                RemoveRewardForBear(bear, rewardModel);
                return;
            }

            foreach (BearID bear in _bearService.AllBears)
            {
                RemoveRewardForBear(bear, rewardModel);
            }
        }

        private void RemoveRewardForBear(BearID bear, AchievementRewardModel reward)
        {
            if (reward.HasPassiveReward)
            {
                _bearService.LockPassiveAbility(bear, reward.Passive);
            }

            if (reward.HasActiveReward)
            {
                _bearService.LockActiveAbility(bear, reward.Active);
            }

            if (reward.HasToolReward)
            {
                _bearService.LockTool(bear, reward.Tool);
            }
        }

        private BearID GetBearForReward(AchievementStaticDataBase data)
        {
            if (!data.HasTargetBear())
            {
                // No target bear is set, so the reward goes to the bear in play when a controller
                // exists, and to the profile bear otherwise.
                return _bearController == null ? _bearService.ProfileBear : _bearController.CurrentBearId;
            }

            return data.TargetBear;
        }
    }
}
