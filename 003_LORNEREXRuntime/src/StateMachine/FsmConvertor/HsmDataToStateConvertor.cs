/*
 * Converts a hierarchical state-machine description into a built State tree rooted at a builder
 * labelled "Main". Convert first flattens every StateData at every nesting depth into
 * _allStateData. It then creates one StateBuilder per top-level node and attaches it to the root.
 * Each builder receives its label, enter and exit commands, event-triggered commands and
 * transitions, and builders for its nested sub-states are created recursively. The flat list must
 * be filled before any builder is made, because transitions look up their target's label in it by
 * ID.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.StateMachine.Builders;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.HSM;
using LORNEREX.Runtime.StateMachine.Unit;

namespace LORNEREX.Runtime.StateMachine.FsmConvertor
{
    public class HsmDataToStateConvertor : IHsmDataToStateConvertor
    {
        /// <summary>
        /// Flat list of states from all depths, replaced on each Convert call and read by
        /// AddTransitions to resolve transition targets.
        /// </summary>
        List<StateData> _allStateData = new List<StateData>();

        public State Convert(HsmData hsmData, Robot robot)
        {
            StateBuilder mainStateBuilder = new StateBuilder(robot, "Main");
            _allStateData.Clear();
            // Must run before the builder loop so that every transition target, nested or not, can
            // be found while transitions are added.
            _allStateData = CollectAllStateData(hsmData);
            
            foreach (StateData stateData in hsmData.Nodes)
            {
                StateBuilder child = CreateChildBuilder(stateData, robot);
                
                mainStateBuilder.AddChildState(child);
            }

            return mainStateBuilder.Build();
        }

        /// <summary>
        /// Walks the tree depth-first, adding each parent before its children; top-level nodes A
        /// (with children B, C) and D yield A, B, C, D.
        /// </summary>
        private List<StateData> CollectAllStateData(HsmData hsmData)
        {
            List<StateData> _allStateData = new List<StateData>();
            foreach (StateData stateData in hsmData.Nodes)
            {
                _allStateData.Add(stateData);
                CollectChildStateData(stateData, _allStateData);
            }
            return _allStateData;
        }
        
        private void CollectChildStateData(StateData parentStateData, List<StateData> _allStateData)
        {
            // Stops the recursion when there is no sub-machine, when its node list is null, or
            // when that list is empty.
            if (parentStateData.SubHsmData == null || parentStateData.SubHsmData.Nodes == null || parentStateData.SubHsmData.Nodes.Count == 0)
            {
                return;
            }

            foreach (StateData childStateData in parentStateData.SubHsmData.Nodes)
            {
                _allStateData.Add(childStateData);
                
                CollectChildStateData(childStateData, _allStateData);
            }
        }

        /// <summary>
        /// Names the builder by the state's ID and recurses through AddSubHsm, so one call builds
        /// the whole subtree below this state.
        /// </summary>
        private StateBuilder CreateChildBuilder(StateData stateData, Robot rotate)
        {
            StateBuilder builder = new StateBuilder(rotate, stateData.ID);
            builder.AddLabel(stateData.Label);
            AddEnter(stateData, builder);
            AddExit(stateData, builder);
            AddEventToCommands(stateData, builder);
            AddTransitions(stateData, builder);
            AddSubHsm(stateData, rotate, builder);
            
            return builder;
        }
        
        private void AddEnter(StateData stateData, StateBuilder builder)
        {
            foreach (var commandData in stateData.InnerCommands.Enter)
            {
                builder.AddEnter(commandData.Module, commandData.Command, commandData.Parameters);
            }
        }
        
        private void AddExit(StateData stateData, StateBuilder builder)
        {
            foreach (var commandData in stateData.InnerCommands.Exit)
            {
                builder.AddExit(commandData.Module, commandData.Command, commandData.Parameters);
            }
        }

        private void AddEventToCommands(StateData stateData, StateBuilder builder)
        {
            // Each event maps to a sequence of commands, added in that order under the same event
            // name.
            foreach (var (eventName, eventToCommandData) in stateData.InnerCommands.EventToCommandData)
            {
                foreach (var commandData in eventToCommandData)
                {
                    builder.AddCommandOnEvent(eventName , commandData.Module, commandData.Command, commandData.Parameters);
                }
            }
        }

        private void AddTransitions(StateData stateData, StateBuilder builder)
        {
            foreach(var line in stateData.Lines)
            {
                // The target ID must match a collected state; otherwise Find returns null and
                // reading Label throws. With duplicate IDs, the first match in depth-first order
                // is used.
                string nextState = _allStateData.Find(data => data.ID == line.ToNode).Label;
                
                TransitionBuilder transitionBuilder = new TransitionBuilder();
                // Debug id joins both node IDs, e.g. "A:B".
                transitionBuilder.AddDebugId(line.FromNode + ":" + line.ToNode);
                transitionBuilder.ToNextStateOnEvent(line.ToNode, line.EventName);
                transitionBuilder.WithCondition(line.Condition);
                transitionBuilder.AddNextStateLabel(nextState);
                
                foreach (var commandData in line.Commands)
                {
                    transitionBuilder.AddCommand(commandData.Module, commandData.Command, commandData.Parameters);
                }
                builder.AddTransition(transitionBuilder);
            }
        }
        
        private void AddSubHsm(StateData stateData, Robot rotate, StateBuilder builder)
        {
            if (stateData.SubHsmData != null)
            {
                // Nested nodes become child builders of this one, mirroring the hierarchy that
                // CollectAllStateData flattened.
                foreach (var child in stateData.SubHsmData.Nodes)
                {
                    StateBuilder childBuilder = CreateChildBuilder(child, rotate);
                    
                    builder.AddChildState(childBuilder);
                }
            }
        }
    }
}
