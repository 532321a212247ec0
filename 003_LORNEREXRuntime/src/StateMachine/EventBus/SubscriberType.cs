/*
 * Separates state-machine subscribers that are states from those that are transitions.
 */
namespace LORNEREX.Runtime.StateMachine.EventBus
{
    public enum SubscriberType
    {
        State = 0,
        Transition = 1
    }
}
