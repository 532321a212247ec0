/*
 * Pairs an event ID with its own CommandsData and passes command triples straight through to it;
 * GetAllCommandStorage therefore returns null when nothing was added for this event.
 */
using LORNEREX.Runtime.StateMachine.HSM;

namespace LORNEREX.Runtime.StateMachine.Builders
{
    public class EventToCommandData
    {
        public string EventId { get; private set; }
        private readonly CommandsData _commandsData = new CommandsData();

        public EventToCommandData(string eventId)
        {
            EventId = eventId;
        }

        public void AddCommandStorage(string moduleName, string commandName, string parameters)
        {
            _commandsData.AddCommandStorage(moduleName, commandName, parameters);
        }

        public CommandStorage[] GetAllCommandStorage()
        {
            return _commandsData.GetAllCommandStorage();
        }
    }
}
