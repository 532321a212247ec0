/*
 * Command kinds Enter, Event and Exit, valued 0, 1 and 2 in declaration order.
 */
namespace LORNEREX.Runtime.BehaviourEditor
{
    public enum ECommandType
    {
        Enter,
        Event,
        Exit,
    }
}
