/*
 * Contract for registering states and entering them by type. Each Enter overload's constraint
 * requires the state interface whose Enter signature matches the arguments passed.
 */
using System;

namespace BRAMENEX.GameStateMachineService
{
  public interface IGameStateMachine
  {
    void Register(IState state);

    void Enter<TState>(Action onExit = null) where TState : class, IDefaultState;

    void Enter<TState, TParam>(TParam param, Action onExit = null)
      where TState : class, IPayloadState<TParam>;

    void Enter<TState, TParam, UParam>(TParam param1, UParam param2, Action onExit = null)
      where TState : class, IPayloadState<TParam, UParam>;
  }
}
