/*
 * Looks up behaviour data and file paths for each player unit type. It also saves a default
 * behaviour path and loads a saved behaviour by its path.
 */
using LORNEREX.Runtime.StateMachine.Data;
using Newtonsoft.Json.Linq;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;


namespace LORNEREX.Runtime.StateMachine
{
    public interface IDefaultBehavioursDatabase
    {
        string DefaultPath { get; }
        (HsmData Data, string Path) Get(PlayerUnitType type);
        HsmData GetDefault(PlayerUnitType type);
        string GetBehaviourPath(PlayerUnitType type);
        string GetDefaultBehaviourPath(PlayerUnitType unitType);
        string GetBehaviourName(PlayerUnitType type);
        void SaveDefaultBehaviour(PlayerUnitType type, string path);
        /// <summary>
        /// Follows the try pattern: when it returns false, do not rely on hsm.
        /// </summary>
        bool TryGetSavedBehaviour(string path, out HsmData hsm);
    }
}
