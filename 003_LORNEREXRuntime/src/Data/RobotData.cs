/*
 * Asset holding the module definitions assigned to a robot in the inspector.
 */
using LORNEREX.Runtime.Data.UnitModule;
using UnityEngine;

namespace LORNEREX.Runtime.Data
{
    [CreateAssetMenu(fileName = nameof(RobotData), menuName = "Dev/StaticData/" + nameof(RobotData))]
    public class RobotData : ScriptableObject
    {
        [field: SerializeField] public ModuleData[] Modules { get; private set; }
    }

}
