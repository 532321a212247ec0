using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Feet
{
    /// <summary>
    /// The move the SetCoordinate commands build up, as an offset in Unity units from wherever the
    /// unit stands when MoveToCoordinates starts.
    /// </summary>
    public class TargetCoordinate
    {
        public Vector3 Offset { get; private set; }

        public void Add(Vector3 offset)
        {
            Offset += offset;
        }

        public void Reset()
        {
            Offset = Vector3.zero;
        }
    }
}
