/*
 * Holds one instance per concrete state type and switches between them. Each Enter overload first
 * exits the current state, which runs the exit callback stored when that state was entered. It
 * then looks up the requested type and calls its Enter with the caller's arguments. A state must
 * be registered before it is entered.
 */
using System;
using System.Collections.Generic;

namespace BRAMENEX.GameStateMachineService
{
  public class GameStateMachine : IGameStateMachine
  {
    private readonly Dictionary<Type, IState> _states = new (10);

    private IState _currentState;
    
    public void Register(IState state)
    {
      // Registering a second instance of the same type replaces the first.
      _states[state.GetType()] = state;
    }

    public void Enter<TState>(Action onExit = null) where TState : class, IDefaultState =>
      SetCurrentState<TState>().Enter(onExit);

    public void Enter<TState, TParam>(TParam param, Action onExit = null) where TState : class, IPayloadState<TParam> =>
      SetCurrentState<TState>().Enter(param, onExit);

    public void Enter<TState, TParam, UParam>(TParam param1, UParam param2, Action onExit = null) where
      TState : class, IPayloadState<TParam, UParam> =>
      SetCurrentState<TState>().Enter(param1, param2, onExit);

    private TState SetCurrentState<TState>() where TState : class, IState
    {
      _currentState?.Exit();

      _currentState = GetState<TState>();
      return (TState)_currentState;
    }

    private TState GetState<TState>() where TState : class, IState => 
      _states[typeof(TState)] as TState;
  }
}
