/*
 * Base for states entered without arguments: the constructor registers the instance with the
 * machine, Enter stores a callback and logs, and Exit runs that callback.
 */
using System;
using BRAMENEX.LogService;

namespace BRAMENEX.GameStateMachineService
{
  public class GameStateBase : IDefaultState
  {
    protected readonly IGameStateMachine StateMachine;

    private Action _onExit;

    protected GameStateBase(IGameStateMachine stateMachine)
    {
      StateMachine = stateMachine;
      // Registration keys on the runtime type, so callers must enter the derived class, not this
      // base.
      StateMachine.Register(this);
    }

    public virtual void Enter(Action onExit = null)
    {
      _onExit = onExit;
      
      LogService.LogService.Log<GameStateBase>($"Игра перешла в {GetType().Name}", LogLevel.Debug);
    }

    public virtual void Exit()
    {
      _onExit?.Invoke();
    }
  }
}
