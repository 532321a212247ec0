/*
 * Abstract bases for states entered with one or two arguments, working like the no-argument base.
 * The constructor registers the instance with the machine. Enter stores the exit callback and logs
 * the transition, and Exit invokes that callback. The base never stores the arguments, so
 * subclasses must use them in their own Enter overrides.
 */
using System;
using BRAMENEX.LogService;
using Zenject;

namespace BRAMENEX.GameStateMachineService
{
  public abstract class PayloadGameStateBase<T> : IPayloadState<T>
  {
    protected readonly IGameStateMachine StateMachine;

    private Action _onExit;

    protected PayloadGameStateBase(IGameStateMachine stateMachine)
    {
      StateMachine = stateMachine;
      // A state can be entered as soon as its constructor has run.
      StateMachine.Register(this);
    }

    public virtual void Enter(T param, Action onExit = null)
    {
      // Each entry overwrites the stored callback, so only the latest one runs on Exit.
      _onExit = onExit;

      LogService.LogService.Log<GameStateMachine>($"Игра перешла в {GetType().Name}", LogLevel.Debug);
    }

    public virtual void Exit()
    {
      _onExit?.Invoke();
    }
  }
  
  public abstract class PayloadGameStateBase<T, U> : IPayloadState<T, U>
  {
    protected readonly IGameStateMachine StateMachine;

    private Action _onExit;

    protected PayloadGameStateBase(IGameStateMachine stateMachine)
    {
      StateMachine = stateMachine;
      StateMachine.Register(this);
    }

    public virtual void Enter(T param1, U param2, Action onExit = null)
    {
      _onExit = onExit;

      LogService.LogService.Log<GameStateMachine>($"Игра перешла в {GetType().Name}", LogLevel.Debug);
    }

    public virtual void Exit()
    {
      _onExit?.Invoke();
    }
  }
}
