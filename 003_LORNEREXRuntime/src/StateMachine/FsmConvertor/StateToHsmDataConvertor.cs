/*
 * Builds an HsmData tree from a runtime State hierarchy. Convert turns each child of the given
 * root into a top-level StateData, and StateToStateData recurses into child states to build nested
 * sub-HSMs. Enter, exit, event and transition commands are copied into ParseHelper command data.
 * Every state is given default zero metadata, so the result has no layout positions or sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.HSM;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.StateMachine.FsmConvertor
{
    public class StateToHsmDataConvertor : IStateToHsmDataConvertor 
    {
        /// <summary>
        /// The root state itself is not emitted; only its children become nodes, and only the node
        /// list is set on the result.
        /// </summary>
        public HsmData Convert(State root)
        {
            HsmData data = new HsmData { Nodes = new List<StateData>() };
            foreach (State state in root.ChildStates)
            {
                data.Nodes.Add(StateToStateData(state));
            }

            return data;
        }

        private StateData StateToStateData(State state)
        {
            string id = state.ID;
            string label = state.Label;
            ParseHelper.InnerCommands commands = GetInnerCommands(state);
            List<TransitionData> transitions = GetTransitionsData(state);
            StateMetaData metaData = StateMetaData.Default;
            // Stays null for states with a null or empty child list, which StateDataExtension
            // reports as zero children.
            HsmData subHsm = null;
            if (state.ChildStates != null && state.ChildStates.Any())
            {
                subHsm = new HsmData { Nodes = new List<StateData>()};
                foreach (State childState in state.ChildStates)
                {
                    subHsm.Nodes.Add(StateToStateData(childState));
                }
            }
            return new StateData(id, label, commands, transitions, metaData, subHsm);
        }

        /// <summary>
        /// Null lists are skipped. Event commands are added one at a time with their event ID, so
        /// an event with three commands makes three AddEventCommand calls in list order.
        /// </summary>
        private ParseHelper.InnerCommands GetInnerCommands(State state)
        {
            var commands = new ParseHelper.InnerCommands();
            if (state.EnterCommands != null)
            {
                foreach (CommandStorage storage in state.EnterCommands)
                {
                    commands.AddEnterCommand(ConvertToCommandData(storage));
                }
            }
            if (state.ExitCommands != null)
            {
                foreach (CommandStorage storage in state.ExitCommands)
                {
                    commands.AddExitCommand(ConvertToCommandData(storage));
                }
            }
            if (state.EventToCommand!= null)
            {
                foreach (EventToCommand eventToCommand in state.EventToCommand)
                {
                    foreach (CommandStorage storage in eventToCommand.Commmans)
                    {
                        commands.AddEventCommand(ConvertToCommandData(storage), eventToCommand.EventId);
                    }
                }
            }
            return commands;
        }

        private List<TransitionData> GetTransitionsData(State state)
        {
            List<TransitionData> dataList = new List<TransitionData>();

            if (state.Transition != null)
            {
                foreach (Transition transition in state.Transition)
                {
                    dataList.Add(ConvertTransitionToData(transition, state.ID));
                }
            }
            
            return dataList;
        }

        /// <summary>
        /// The source ID is the owning state's ID, passed in by the caller; the transition metadata
        /// is set to null.
        /// </summary>
        private TransitionData ConvertTransitionToData(Transition transition, string fromId)
        {
            List<ParseHelper.CommandData> commandDataList = new List<ParseHelper.CommandData>();
            if (transition.Commands != null)
            {
                foreach (CommandStorage commandStorage in transition.Commands)
                {
                    commandDataList.Add(ConvertToCommandData(commandStorage));
                }
            }
            return new TransitionData(fromId, transition.NextStateId, transition.EventId, transition.Parameters, commandDataList, null);
        }

        /// <summary>
        /// Copies only the module name, the command name and the parameters.
        /// </summary>
        private static ParseHelper.CommandData ConvertToCommandData (CommandStorage commandStorage)
        {
            return new ParseHelper.CommandData(commandStorage.ModuleName, commandStorage.CommandName, commandStorage.Parameters);
        }
    }
}
