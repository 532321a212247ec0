/*
 * Holds one command request (module name, command name and parameter text) so that Make can later
 * pass it to a Robot.
 */
using LORNEREX.Runtime.StateMachine.EventBus;
using LORNEREX.Runtime.StateMachine.Logger;
using LORNEREX.Runtime.StateMachine.Unit;

namespace LORNEREX.Runtime.StateMachine.HSM
{
    public class CommandStorage
    {
        public string ModuleName { get; private set; }
        public string CommandName { get; private set; }
        public string Parameters { get; private set; }

        public CommandStorage(string moduleName, string commandName, string parameters = "")
        {
            ModuleName = moduleName;
            CommandName = commandName;
            Parameters = parameters;
        }

        /// <summary>
        /// Make forwards the same stored values on every call, so one instance can be replayed any
        /// number of times. Parameters is empty text when the constructor got none.
        /// </summary>
        public void Make(Robot robot)
        {
            robot.AddCommand(ModuleName, CommandName, Parameters);
        }
    }
}
