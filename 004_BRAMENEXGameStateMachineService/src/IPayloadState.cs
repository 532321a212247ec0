/*
 * Contracts for states entered with one or two arguments plus an optional exit callback.
 */
using System;

namespace BRAMENEX.GameStateMachineService
{
  public interface IPayloadState<in TParam>: IState
  {
    void Enter(TParam param, Action onExit = null);
  }
  
  public interface IPayloadState<in TParam, in UParam>: IState
  {
    void Enter(TParam param1, UParam param2, Action onExit = null);
  }
}
