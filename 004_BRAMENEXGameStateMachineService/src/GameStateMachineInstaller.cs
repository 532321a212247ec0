/*
 * Binds the state machine interface to a single shared GameStateMachine instance in the Zenject
 * container.
 */
using Zenject;

namespace BRAMENEX.GameStateMachineService
{
  public sealed class GameStateMachineInstaller : MonoInstaller
  {
    public override void InstallBindings()
    {
      Container.Bind(typeof(IGameStateMachine)).To<GameStateMachine>().AsSingle();
    }
  }
}
