/*
 * Contract for states entered with no arguments, only an optional exit callback.
 */
using System;

namespace BRAMENEX.GameStateMachineService
{
  public interface IDefaultState : IState
  {
    void Enter(Action onExit = null);
  }
}
