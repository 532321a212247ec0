/*
 * Shared contract for all states; the machine calls Exit when switching away.
 */
namespace BRAMENEX.GameStateMachineService
{
  public interface IState
  {
    void Exit();
  }
}
