/*
 * Runs a module's commands one at a time: AddCommand starts a command at once when idle or queues
 * it, and OnUpdate drives the running command each frame and starts the next queued one after it
 * reports IsDone. A command marked IStopModuleCommand bypasses the queue, dropping the running
 * command and all pending ones. Subclasses add variables and use Start and Stop for subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem
{
    public class Module
    {
        public readonly string Name;
        public IReadOnlyDictionary<string, ICommand> Commands => _commands;

        private readonly Dictionary<string, ICommand> _commands = new ();
        private readonly Queue<CommandParameters> _queue = new ();
        private readonly string _stopCommandName = "";
        private ICommand _current;

        public Module(string name, ICommand[] commands)
        {
            Name = name;

            if (commands == null || commands.Length == 0)
                return;

            foreach (var command in commands)
            {
                // Keys are each command's own Name; a duplicate name makes Add throw
                // ArgumentException.
                _commands.Add(command.Name, command);
                
                if (command is IStopModuleCommand)
                {
                    // With several stop commands, the last one in the array wins.
                    _stopCommandName = command.Name;
                }
            }
        }

        public void AddCommand(string commandName, string parameters)
        {
            if (!_commands.ContainsKey(commandName))
            {
                throw new Exception($"Can't find command {commandName} for module {Name}");
            }
            
            // The stop command pre-empts: it starts even while another command runs, and the
            // dropped command gets no further OnUpdate.
            if (commandName == _stopCommandName)
            {
                _current = null;
                _queue.Clear();

                StartCommand(commandName, parameters);
                
                return;
            }
            
            // Start now only when idle with nothing waiting; otherwise enqueue, so with A running,
            // adding B then C runs A, B, C.
            if (_current == null || _current.IsDone)
            {
                if (_queue.Count == 0)
                {
                    StartCommand(commandName, parameters);
                    return;
                }
            }
            
            _queue.Enqueue(new CommandParameters(commandName, parameters));
        }

        public virtual void OnUpdate(float deltaTime)
        {
            // At most one queued command starts per call, and it gets its first OnUpdate on the
            // next call.
            if (_current != null && _current.IsDone == false)
            {
                _current.OnUpdate(deltaTime);
                return;
            }

            if (_queue.Count > 0)
            {
                var nextCommand = _queue.Dequeue();
                StartCommand(nextCommand.CommandName, nextCommand.Parameters);
            }
        }

        public virtual void Start()
        {
        }

        public virtual void Stop()
        {
            _queue.Clear();
            _current = null;
        }

        private void StartCommand(string commandName, string parameters)
        {
            if (!_commands.TryGetValue(commandName, out var command))
            {
                throw new Exception($"Can't find command {command} for module {Name}");
            }

            _current = command;
            _current.OnStart(parameters);
        }

        private class CommandParameters
        {
            public readonly string CommandName;
            public readonly string Parameters;

            public CommandParameters(string commandName, string parameters)
            {
                CommandName = commandName;
                Parameters = parameters;
            }
        }
    }
}
