/*
 * Runs the base finder over the robot's enemy list, which Awake sets. After each search a found
 * enemy becomes the robot's target and a target-acquired event goes to its bus, while no result
 * posts target-not-found.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies
{
    public class FindEnemyComponent : BaseFindUnitComponent<Enemy>
    {
        private void Awake()
        {
            SourceArray = Robot.EnemyUnits;
        }

        protected override void OnFindFinish(Enemy result)
        {
            if (result != null)
            {
                Robot.TargetUnit = result;
                Robot.EventBus.InvokeEvent("Scaner.TargetAcquired", "");
            }
            else
            {
                Robot.EventBus.InvokeEvent("Scaner.TargetNotFound", "");
            }
        }
    }
}
