/*
 * Achievement that unlocks when a bear levels up to the target level. It listens to the bear
 * service between Subscribe and Unsubscribe. It ignores bears other than a set target, and jumps
 * progress straight to the target before unlocking: with target 10, level 9 does nothing and level
 * 10 unlocks.
 */
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Meta;

namespace LORNEREX.Runtime.Gameplay.Services.Achievements
{
    public sealed class BearLevelAchievement : AchievementBase
    {
        private readonly IBearService _bearService;

        public BearLevelAchievement(IBearService bearService) => _bearService = bearService;

        public override void Subscribe() => _bearService.OnBearLevelUp += OnBearLevelUp;

        public override void Unsubscribe() => _bearService.OnBearLevelUp -= OnBearLevelUp;

        private void OnBearLevelUp(BearID bear)
        {
            if (BaseData.HasTargetBear() && BaseData.TargetBear != bear)
            {
                return;
            }

            if (_bearService.GetInfo(bear).Level < BaseData.TargetProgress)
            {
                return;
            }

            CurrentProgress = BaseData.TargetProgress;
            Unlock();
        }
    }
}
