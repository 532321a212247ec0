using System;
using LORNEREX.Runtime.Gameplay.Logic;

namespace LORNEREX.Runtime.Gameplay.Services
{
    /// <summary>
    /// One achievement's progress toward its static data's TargetProgress. Subclasses listen to
    /// the game in Subscribe and move progress on; reaching the target unlocks it once.
    /// </summary>
    public abstract class AchievementBase
    {
        public event Action<AchievementBase> Unlocked;
        public event Action<AchievementBase> OnIncrement;

        public AchievementStaticDataBase BaseData { get; private set; }

        public int CurrentProgress { get; protected set; }

        public bool IsUnlocked { get; private set; }

        public virtual void InjectData(AchievementStaticDataBase baseData)
        {
            BaseData = baseData;
        }

        public abstract void Subscribe();

        public abstract void Unsubscribe();

        /// <summary>
        /// Restores saved progress without raising events or unlocking.
        /// </summary>
        public void SetProgressUnchecked(int progress)
        {
            CurrentProgress = progress;
        }

        protected void IncrementProgress()
        {
            if (IsUnlocked)
                return;

            CurrentProgress++;
            OnIncrement?.Invoke(this);

            if (CurrentProgress >= BaseData.TargetProgress)
                Unlock();
        }

        /// <summary>
        /// Stops listening and raises Unlocked; later calls do nothing.
        /// </summary>
        protected void Unlock()
        {
            if (IsUnlocked)
                return;

            IsUnlocked = true;
            Unsubscribe();
            Unlocked?.Invoke(this);
        }
    }
}
