/*
 * Contract for loading a behaviour and for updating units' behaviour, optionally from a given
 * path.
 */
namespace LORNEREX.Runtime.BehaviourEditor
{
    public interface IBehaviourLoadingHelper
    {
        void TryLoadBehaviour();

        void UpdateUnitsBehaviour(string path = "");
    }
}
