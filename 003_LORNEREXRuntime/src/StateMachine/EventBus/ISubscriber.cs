/*
 * State-machine subscriber that receives an optional string of parameters and returns a bool.
 */
namespace LORNEREX.Runtime.StateMachine.EventBus
{
    public interface ISubscriber
    {
        bool Receive(string parameters = "");
    }
}
