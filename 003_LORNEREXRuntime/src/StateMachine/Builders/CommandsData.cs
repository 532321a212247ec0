/*
 * Collects module, command and parameter string triples in the order added and converts them into
 * CommandStorage objects on request.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.StateMachine.HSM;

namespace LORNEREX.Runtime.StateMachine.Builders
{
    public class CommandsData
    {
        private readonly List<(string ModuleName, string CommandName, string Parameters)> _commandsData = new List<(string ModuleName, string CommandName, string Parameters)>();

        public void AddCommandStorage(string moduleName, string commandName, string parameters)
        {
            _commandsData.Add((moduleName, commandName, parameters));
        }

        public CommandStorage[] GetAllCommandStorage()
        {
            // No triples yields null, not an empty array, so callers must check for null.
            if (_commandsData == null || _commandsData.Count == 0)
            {
                return null;
            }
            
            // Each call builds a fresh array in insertion order; repeated calls do not share
            // CommandStorage instances.
            CommandStorage[] commandStorages = new CommandStorage[_commandsData.Count];

            for (int i = 0; i < _commandsData.Count; i++)
            {
                commandStorages[i] = new CommandStorage(_commandsData[i].ModuleName, _commandsData[i].CommandName,
                    _commandsData[i].Parameters);
            }

            return commandStorages;
        }
    }
}
