/*
 * Gives the sensor module its stop command by halting both the ally and the rival search in a
 * single OnStart call; with no parameter, an empty OnUpdate and IsDone always true, all of its
 * work happens at start.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Sensor
{
    /// <summary>
    /// Stops both searches; the current target is kept. As the module's stop command it also
    /// clears the queue.
    /// </summary>
    public class StopSensor : IStopModuleCommand
    {
        private readonly FindAllyComponent _findAlly;
        private readonly FindEnemyComponent _findEnemy;

        public string Name => CommandNames.Scaner.Stop;
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone => true;

        public StopSensor(FindAllyComponent findAlly, FindEnemyComponent findEnemy)
        {
            _findAlly = findAlly;
            _findEnemy = findEnemy;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string directionParameter)
        {
            // Both searches are stopped whichever of them was running, because each Find command
            // starts one search and stops only the other.
            _findAlly.Stop();
            _findEnemy.Stop();
        }
    }
}
