#if DEBUG
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using UnityEngine;

namespace LORNEREX.Runtime.Debug.UnitDebug
{
    /// <summary>
    /// On-screen list of the player's units (behaviour, launch state, latest log line) and the
    /// logs of units that died while their program ran; folded until its button is pressed.
    /// </summary>
    public class UnitDebug : MonoBehaviour
    {
        private DebugCharacterRegistry _registry;
        private bool _isOpen;

        public void Init(DebugCharacterRegistry registry)
        {
            _registry = registry;
        }

        private void OnGUI()
        {
            if (_registry == null)
                return;

            if (GUILayout.Button(_isOpen ? "Hide units" : "Units"))
                _isOpen = !_isOpen;

            if (_isOpen == false)
                return;

            foreach (PlayerUnit unit in _registry.AllPlayerUnit)
            {
                if (unit == null)
                    continue;

                string lastLog = null;
                foreach (string log in unit.UnitLogger.GetLogs())
                    lastLog = log;

                string behaviour = unit.Robot.Hsm != null ? unit.Robot.Hsm.Name : "-";
                GUILayout.Label($"{unit.name} [{behaviour}] {(unit.Robot.IsLaunched ? "running" : "stopped")} {lastLog}");
            }

            foreach (DeadUnitLogs dead in _registry.DeadPlayerUnit)
            {
                GUILayout.Label($"Dead: {dead.Name}");
                foreach (string log in dead.Logs)
                    GUILayout.Label("  " + log);
            }

            if (_registry.DeadPlayerUnit.Count > 0 && GUILayout.Button("Clear dead logs"))
                _registry.ClearDeadUnitLogs();
        }
    }
}
#endif
