using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits
{
    /// <summary>
    /// Searches the robot's player units and sets the found one as the robot's target.
    /// </summary>
    public class FindAllyComponent : BaseFindUnitComponent<PlayerUnit>
    {
        private void Awake()
        {
            SourceArray = Robot.PlayerUnits;
        }

        protected override void OnFindFinish(PlayerUnit result)
        {
            if (result != null)
            {
                Robot.TargetUnit = result;
                // On no result the previous TargetUnit is left as it was.
                Robot.EventBus.InvokeEvent("Scaner.TargetAcquired", "");
            }
            else
            {
                Robot.EventBus.InvokeEvent("Scaner.TargetNotFound", "");
            }
        }
    }
}
